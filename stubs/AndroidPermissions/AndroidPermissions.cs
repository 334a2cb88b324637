// Stand-in for the Android runtime permissions plugin (AndroidPermissionsManager): every permission asked for is granted at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidPermissionsManager {
    private static readonly HashSet<string> granted = new HashSet<string>();

    static AndroidPermissionsManager() {
        World.NewProcess += () => granted.Clear();
    }

    public static bool IsPermissionGranted(string permission) {
        return granted.Contains(permission);
    }

    public static void RequestPermission(string[] permissions, AndroidPermissionCallback callback) {
        foreach (string permission in permissions) {
            Debug.Log("Android: permission requested: " + permission + " (granted)");
            granted.Add(permission);
            callback.onGranted(permission);
        }
    }
}

public class AndroidPermissionCallback {
    internal readonly Action<string> onGranted;

    // onDenied is never kept: the stand-in never denies.
    public AndroidPermissionCallback(Action<string> onGranted, Action<string> onDenied) {
        this.onGranted = onGranted;
    }
}
