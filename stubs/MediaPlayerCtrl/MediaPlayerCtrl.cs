// Stand-in for the MediaPlayerCtrl video player: loads the file (StreamingAssets, a path or an http URL), reads its length from the mp4 header, plays it on the frame loop without a picture and raises OnEnd / OnVideoError.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }
    public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_NONE, MEDIA_ERROR_IO, MEDIA_ERROR_MALFORMED, MEDIA_ERROR_UNKNOWN }

    public delegate void VideoEnd();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public string m_strFileName;
    public VideoEnd OnEnd;
    public VideoError OnVideoError;

    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    WWW download;
    bool loading;
    float positionMs, volume = 1f;
    int durationMs;

    public void Load(string strFileName)
    {
        m_strFileName = strFileName;
        state = MEDIAPLAYER_STATE.NOT_READY;
        positionMs = 0f;
        durationMs = 0;
        loading = true;
        download = strFileName.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || strFileName.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
            ? new WWW(strFileName) : null;
    }

    public MEDIAPLAYER_STATE GetCurrentState() => state;
    /// <summary>
    /// The volume is only stored here, since nothing plays sound, whereas the real player applies
    /// it to the video's audio.
    /// </summary>
    public void SetVolume(float fVolume) => volume = fVolume;
    public int GetDuration() => durationMs;
    public int GetSeekPosition() => (int)positionMs;
    public void SeekTo(int iSeek) => positionMs = Mathf.Clamp(iSeek, 0, durationMs);

    public void Play()
    {
        if (state == MEDIAPLAYER_STATE.END) positionMs = 0f;
        if (state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR) state = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED;
    }

    void Update()
    {
        if (loading) FinishLoad();
        else if (state == MEDIAPLAYER_STATE.PLAYING)
        {
            positionMs += Time.deltaTime * 1000f;
            if (positionMs >= durationMs)
            {
                positionMs = durationMs;
                state = MEDIAPLAYER_STATE.END;
                OnEnd?.Invoke();
            }
        }
    }

    void FinishLoad()
    {
        byte[] data = null;
        if (download != null)
        {
            if (!download.isDone) return;
            if (string.IsNullOrEmpty(download.error)) data = download.bytes;
        }
        else
        {
            string path = m_strFileName.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(m_strFileName).LocalPath
                : Path.IsPathRooted(m_strFileName) ? m_strFileName : Path.Combine(Application.streamingAssetsPath, m_strFileName);
            if (File.Exists(path)) data = File.ReadAllBytes(path);
        }
        loading = false;
        download = null;
        int? length = data == null ? null : Mp4DurationMs(data, 0, data.Length);
        if (length.HasValue) { durationMs = length.Value; state = MEDIAPLAYER_STATE.READY; return; }
        state = MEDIAPLAYER_STATE.ERROR;
        OnVideoError?.Invoke(data == null ? MEDIAPLAYER_ERROR.MEDIA_ERROR_IO : MEDIAPLAYER_ERROR.MEDIA_ERROR_MALFORMED, MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
    }

    // The movie length from the 'mvhd' box inside 'moov', in milliseconds; null when the data holds none.
    static int? Mp4DurationMs(byte[] d, int start, int end)
    {
        for (int at = start; at + 8 <= end;)
        {
            long size = BigEndian(d, at, 4);
            string type = Encoding.ASCII.GetString(d, at + 4, 4);
            int header = 8;
            if (size == 1 && at + 16 <= end) { size = BigEndian(d, at + 8, 8); header = 16; }
            else if (size == 0) size = end - at;
            if (size < header || at + size > end) return null;
            int body = at + header;
            if (type == "moov") return Mp4DurationMs(d, body, (int)(at + size));
            if (type == "mvhd")
            {
                bool v1 = d[body] == 1;
                int ts = body + (v1 ? 20 : 12);
                if (ts + (v1 ? 12 : 8) > at + size) return null;
                long timescale = BigEndian(d, ts, 4), duration = BigEndian(d, ts + 4, v1 ? 8 : 4);
                return timescale == 0 ? null : (int?)(duration * 1000 / timescale);
            }
            at += (int)size;
        }
        return null;
    }

    static long BigEndian(byte[] d, int at, int count)
    {
        long v = 0;
        for (int i = 0; i < count; i++) v = (v << 8) | d[at + i];
        return v;
    }
}
