// Part of the Photon stand-in, also built into the relay (stubs/Server): reads the newline-ended
// JSON messages of a connection and hands over together all the whole lines that came in one read,
// so what one side sent in one go is handled in one go.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal static class LineBatches
{
    // Calls handle with each batch of lines until the stream ends.
    internal static void Read(Stream stream, Action<List<string>> handle)
    {
        byte[] buffer = new byte[1 << 16];
        char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
        Decoder decoder = Encoding.UTF8.GetDecoder();
        StringBuilder pending = new StringBuilder();
        int read;
        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            pending.Append(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));
            string text = pending.ToString();
            int end = text.LastIndexOf('\n');
            if (end < 0) continue;
            pending.Remove(0, end + 1);
            handle(new List<string>(text.Substring(0, end).Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)));
        }
    }
}
