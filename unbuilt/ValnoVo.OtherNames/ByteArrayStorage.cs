using System.IO;

namespace ValnoVo
{
	/// <summary>
	/// Keeps resource blobs as byte arrays; object parameters are expected to be byte[].
	/// </summary>
	internal class ByteArrayStorage : IBlobStorage
	{
		Stream IBlobStorage.PresenterCreateStreamFromObject(object ResourceData)
		{
			if (ResourceData == null)
			{
				return null;
			}

			// The stream wraps the same array, so writes through it change the stored data.
			return new MemoryStream((byte[])ResourceData);
		}
		object IBlobStorage.PresenterCreateObjectFromFilename(string Filename)
		{
			if (Filename == null)
			{
				return null;
			}

			// The file is read completely and then deleted, so the caller gives up the file once
			// this returns.
			byte[] bytes = File.ReadAllBytes(Filename);
			Helpers.DeleteFileSafe(Filename);
			return bytes;
		}
		object IBlobStorage.PresenterCreateObjectFromStream(Stream PresenterFileStream)
		{
			// Rewinds first so the whole stream is copied, whatever the caller's position.
			PresenterFileStream.Position = 0;
			byte[] bytes = new byte[PresenterFileStream.Length];
			PresenterFileStream.Read(bytes, 0, bytes.Length);
			return bytes;
		}
		void IBlobStorage.PresenterFinished(object ResourceData) { }
	}
}
