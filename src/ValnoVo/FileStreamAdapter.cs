using System.IO;
using DravoTec.WinForms;

namespace ValnoVo {
	class FileStreamAdapter : ISerializer {
		Stream ISerializer.ReadStream(object path) {
			// No file is no stream (as ByteArrayStreamSource answers; SavePGF then exports the item).
			if (path == null)
				return null;
			return File.OpenRead((string)path);
		}
		/// <summary>
		/// Writing only deletes any existing file at path; nothing is written here.
		/// </summary>
		void ISerializer.WriteStream(object path) {
			AppHelpers.DeleteFileQuietly((string)path);
		}
		object ISerializer.LoadText(string text) {
			return text;
		}
		object ISerializer.LoadStream(Stream fileStream) {                            
			// The stream is copied, from its start (the exporters leave it at its end), to a
			// temporary file and its result is returned in place of the stream.
			fileStream.Position = 0L;
			return AppHelpers.SaveStreamToTempFile(fileStream);
		}
	}
}
