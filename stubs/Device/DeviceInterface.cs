// Stands in for the phone's native device plugin (DeviceInterface): its storage folder, its device id
// and the licence (COA) check. The licence check always refuses.
using System;
using UnityEngine;

public class DeviceInterface
{
    /// <summary>
    /// The licence check: 1 would mean a licensed copy. This stand-in always refuses.
    /// </summary>
    public static int ReCrack()
    {
        return 0;
    }

    /// <summary>
    /// The external storage root: on this machine, the persistent data folder.
    /// </summary>
    public static string GetSDDir()
    {
        return Application.persistentDataPath;
    }

    /// <summary>
    /// The device id: this machine's name.
    /// </summary>
    public static string GetDeviceID()
    {
        return Environment.MachineName;
    }
}
