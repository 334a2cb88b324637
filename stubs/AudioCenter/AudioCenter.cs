// Stand-in for the AudioCenter native Android sound plugin: sounds are not played, only printed with their volume.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class AudioCenter {
    // Sound id n is the name at index n - 1.
    private static readonly List<string> names = new List<string>();

    static AudioCenter() {
        World.NewProcess += () => names.Clear();
    }

    public static int loadSound(string name) {
        names.Add(name);
        return names.Count;
    }

    public static void playSound(int soundId, float volume) {
        string name = soundId >= 1 && soundId <= names.Count ? names[soundId - 1] : "id " + soundId + " (not loaded)";
        Debug.Log("Sound: " + name + " (volume " + volume.ToString("0.##", CultureInfo.InvariantCulture) + ")");
    }
}
