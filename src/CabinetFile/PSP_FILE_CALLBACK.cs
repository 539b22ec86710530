namespace PopulateMSI.CabinetFile
{
 /// <summary> Callback type used when iterating through a cabinet. </summary>
 public delegate uint PSP_FILE_CALLBACK(uint context, uint notification, System.IntPtr param1, System.IntPtr param2);
}
