namespace PopulateMSI.CabinetFile
{
 /// <summary>
 /// The enumeration of the actions to take on a file.
 /// </summary>
 public enum FILEOP : uint
 {
  /// <summary>
  /// Abort processing.
  /// </summary>
  FILEOP_ABORT,
  /// <summary>
  /// Do the operation, e.g. extract the file.
  /// </summary>
  FILEOP_DOIT,
  /// <summary>
  /// Skip processing. Do not extract the file.
  /// </summary>
  FILEOP_SKIP
 }
}
