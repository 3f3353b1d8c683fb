// Stand-in for the Everyplay gameplay-video SDK: the stand-in phone has no screen to record, so recording is
// unsupported and no video, thumbnail or metadata is kept; a recording started anyway ends with RecordingStopped,
// as the SDK reports.
using System;

public static class Everyplay
{
    public static event Action RecordingStopped;
    static bool recording;

    public static bool IsSupported() { return false; }
    public static bool IsRecordingSupported() { return false; }
    public static void StartRecording() { recording = true; }
    public static void TakeThumbnail() { }
    public static void SetMetadata(string key, object value) { }

    public static void StopRecording()
    {
        if (!recording) return;
        recording = false;
        if (RecordingStopped != null) RecordingStopped();
    }
}
