/*
 * Holds an exception that carries a resource message, a helper that inserts tool strip items at
 * advancing positions in two item collections or into a drop-down, and a serializer that turns
 * byte arrays into memory streams. The serializer also reads a file or stream back into a byte
 * array.
 */
namespace ValnoVo
{
  using System;
  using System.IO;
  using System.Windows.Forms;

  internal class ViewerException : Exception
  {
    public ViewerException() :
      base(Resources.Viewer_Message) {
    }
  }

  class ToolStripItemInserter
  {
    ToolStripItemCollection primaryItems;
    int primaryIndex;
    ToolStripItemCollection secondaryItems;
    int secondaryIndex;
    int dropDownIndex;

    public ToolStripItemInserter(System.Windows.Forms.ToolStripItemCollection primaryItems, int primaryIndex, System.Windows.Forms.ToolStripItemCollection secondaryItems, int secondaryIndex, int dropDownIndex)
    {
      this.primaryItems = primaryItems;
      this.primaryIndex = primaryIndex;
      this.secondaryItems = secondaryItems;
      this.secondaryIndex = secondaryIndex;
      this.dropDownIndex = dropDownIndex;
    }
    public void InsertSecondary(System.Windows.Forms.ToolStripItem item)
    {
      // Post-increment puts each new item after the one before, so items keep the order of calls.
      secondaryItems.Insert(secondaryIndex++, item);
    }

    public void InsertPrimary(System.Windows.Forms.ToolStripItem item) {
      primaryItems.Insert(primaryIndex++, item);
    }

    public void AddToDropDown(System.Windows.Forms.ToolStripItem item) {
      ((ToolStripDropDownItem)secondaryItems[dropDownIndex]).DropDownItems.Add(item);
    }

    /// <summary>
    /// A dropDownIndex of -1 means there is no drop-down target.
    /// </summary>
    public bool HasDropDownTarget() {
      return dropDownIndex != -1;
    }
  }

  class ByteArrayStreamSource : ISerializer
  {
      Stream ISerializer.ReadStream(object data)
      {
          if (data == null)
          {
              return null;
          }
          return new MemoryStream((byte[])data);
      }

      void ISerializer.WriteStream(object data)
      {
      }

      object ISerializer.LoadText(string path)
      {
          if (path == null)
          {
              return null;
          }
          // The file is read whole and then deleted, so a given path can be loaded only once.
          byte[] bytes = File.ReadAllBytes(path);
          AppHelpers.DeleteFileQuietly(path);
          return bytes;
      }
      object ISerializer.LoadStream(Stream stream)
      {
          // Rewinding makes the whole stream get read, whatever its current position.
          stream.Position = 0L;
          byte[] buffer = new byte[stream.Length];
          int offset = 0;
          int read;
          // Read may return fewer bytes than asked, so the loop runs until the buffer is full or
          // Read returns zero.
          while (offset < buffer.Length && (read = stream.Read(buffer, offset, buffer.Length - offset)) > 0)
          {
              offset += read;
          }
          return buffer;
      }
  }
}
