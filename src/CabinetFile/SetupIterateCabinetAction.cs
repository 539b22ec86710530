namespace PopulateMSI.CabinetFile
{
 /// <summary>
 /// What to do when a file is enumerated in SetupIterateCabinet.
 /// </summary>
 public enum SetupIterateCabinetAction : uint
 {
  /// <summary>
  /// Only iterate through the files, do not extract
  /// </summary>
  Iterate = 0,
  /// <summary>
  /// Extract the files
  /// </summary>
  Extract = 1,
 }
}
