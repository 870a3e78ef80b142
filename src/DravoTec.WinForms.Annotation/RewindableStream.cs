/*
 * Holds a stream and hands it back moved to its start, so the same data can be read again from the
 * beginning.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.IO;

namespace DravoTec.WinForms.Annotation;

[Serializable]
internal class RewindableStream
{
    internal Stream Source;

    public RewindableStream(Stream stream)
    {
        Source = stream;
    }

    public Stream Rewind()
    {
        // A null source skips the seek and is returned as null.
        if (Source != null)
        {
            Source.Seek(0L, SeekOrigin.Begin);
        }

        return Source;
    }
}
