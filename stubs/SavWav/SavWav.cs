// Stand-in for SavWav (global static class SavWav): writes an AudioClip's samples to a 16-bit PCM WAV file.
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Saves an AudioClip as a WAV file.
/// </summary>
public static class SavWav
{
    private const int k_headerSize = 44;
    private const int k_bytesPerSample = 2;
    private const float k_rescaleFactor = 32767f;

    /// <summary>
    /// Writes the clip's samples as 16-bit PCM to in_filename (".wav" is added when missing). A
    /// relative name is taken under Application.persistentDataPath. Returns false for a null clip.
    /// </summary>
    public static bool Save(string in_filename, AudioClip in_clip)
    {
        if (in_clip == null)
        {
            return false;
        }

        if (!in_filename.ToLowerInvariant().EndsWith(".wav", StringComparison.Ordinal))
        {
            in_filename += ".wav";
        }

        string filepath = Path.Combine(Application.persistentDataPath, in_filename);
        string folder = Path.GetDirectoryName(filepath);
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }

        int channels = in_clip.channels;
        int frequency = in_clip.frequency;
        float[] samples = new float[in_clip.samples * channels];
        in_clip.GetData(samples, 0);

        using (FileStream stream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            WriteHeader(writer, channels, frequency, samples.Length);
            for (int i = 0; i < samples.Length; ++i)
            {
                float sample = Math.Max(-1f, Math.Min(1f, samples[i]));
                writer.Write((short)(sample * k_rescaleFactor));
            }
        }
        return true;
    }

    private static void WriteHeader(BinaryWriter in_writer, int in_channels, int in_frequency, int in_sampleCount)
    {
        int dataSize = in_sampleCount * k_bytesPerSample;

        in_writer.Write(Encoding.ASCII.GetBytes("RIFF"));
        in_writer.Write(k_headerSize - 8 + dataSize);
        in_writer.Write(Encoding.ASCII.GetBytes("WAVE"));

        in_writer.Write(Encoding.ASCII.GetBytes("fmt "));
        in_writer.Write(16);
        in_writer.Write((ushort)1);
        in_writer.Write((ushort)in_channels);
        in_writer.Write(in_frequency);
        in_writer.Write(in_frequency * in_channels * k_bytesPerSample);
        in_writer.Write((ushort)(in_channels * k_bytesPerSample));
        in_writer.Write((ushort)(k_bytesPerSample * 8));

        in_writer.Write(Encoding.ASCII.GetBytes("data"));
        in_writer.Write(dataSize);
    }
}
