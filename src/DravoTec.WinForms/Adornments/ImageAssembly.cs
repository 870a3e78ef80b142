/*
 * Loads border icons, images and packed binary data through two IImageResolver implementations.
 * ResourceFolder reads from one ResourceSet, either a .resources file named directly or a set
 * obtained from a resource manager. Its binary data is read in a fixed order: Exists decodes a
 * base64 string resource and opens a reader on it; ReadCount, ReadInt32 and ReadText then consume
 * that stream in sequence; GetName or Close releases the reader. CompositeResourceStore groups
 * several resolvers. Icon and image lookups try each resolver in the order it was added. Every
 * other operation goes only to the first resolver.
 */
using System;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.IO;
using System.Resources;


namespace DravoTec.WinForms.Adornments
{
  #region ResourceFolder

  // Resource folder wrapper
  internal sealed class ResourceFolder : IImageResolver
  {
    internal const string ResourcePrefix = "Res.";

    // Variables
    BinaryReader reader;
    /// <summary>
    /// Stays null when the folder was built from a file name, and GetFolder checks this field to
    /// decide whether subfolders can be made.
    /// </summary>
    ResourceManager resourceManager;
    ResourceSet resourceSet;
    string baseName;
    /// <summary>
    /// Holds the decoded bytes behind the reader's stream until the next Exists call replaces them.
    /// </summary>
    byte[] buffer;

    // Constructor.
    public ResourceFolder(string baseName, string resourceName)
    {
      this.baseName = baseName;

      // With no base name, resourceName is used as a .resources file path; otherwise it is
      // appended to baseName with no separator to name the manager's resources.
      if (this.baseName == null)
      {
        this.resourceSet = new ResourceSet(resourceName);
      }
      else
      {
        this.resourceManager = AdornmentHelper.CreateResourceManager(this.baseName + resourceName);
        // Always asks for the invariant culture, with createIfNotExists and tryParents both true.
        this.resourceSet = this.resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
      }
    }

    // Get the icon by using resource name.
    public Icon GetIcon(string resourceName)
    {
      // GetObject ignores case and returns null for a missing name, which CompositeResourceStore
      // relies on to fall through to the next source.
      return (Icon)resourceSet.GetObject(resourceName, true);
    }
    Icon IImageResolver.GetIcon(string resourceName)
    {
      return GetIcon(resourceName);
    }

    // Get the bitmap by using resource name.
    public Image LoadImage(string resourceName)
    {
      return (Image)resourceSet.GetObject(resourceName, true);
    }

    // Read bitmap count.
    public int ReadCount()
    {
      // The reader is set only by a successful Exists call, so call Exists first and check that it
      // returned true before reading.
      return reader.ReadInt16();
    }
    int IImageResolver.ReadCount()
    {
      return ReadCount();
    }

    // Read a 32-bit value (rectangles, segment data, element codes).
    public int ReadInt32()
    {
      return reader.ReadInt32();
    }

    // Read string.
    public string ReadText()
    {
      return reader.ReadString();
    }
    string IImageResolver.GetName()
    {
      return ReadText();
    }

    // Open binary resource.
    public bool Exists(string resourceName)
    {
      // A missing resource gives false and leaves the current reader as it is, while a present
      // value must be a string.
      string resourceValue = (string)resourceSet.GetObject(resourceName, true);
      if (resourceValue == null)
      {
        return false;
      }

      // Invalid base64 text throws FormatException here, before any reader is created.
      this.buffer = System.Convert.FromBase64String(resourceValue);

      // Create memory stream.
      MemoryStream stream = new MemoryStream(this.buffer, false);

      // Create binary reader.
      reader = new BinaryReader(stream);
      return true;
    }

    // Close binary resource.
    public void GetName()
    {
      // Sets the field to null after closing, so a second call does nothing.
      if (reader != null)
      {
        reader.Close();
        reader = null;
      }
    }
    void IImageResolver.Close()
    {
      GetName();
    }

    // Construct a image border resource name
    public string Format(string basePath, string resourceName, string extension, LookupFlags flags)
    {
      // The directory part comes from basePath, and only the file name without extension is taken
      // from resourceName.
      string name = System.IO.Path.GetFileNameWithoutExtension(resourceName);
      StringBuilder builder = new StringBuilder(128);

      string directory = System.IO.Path.GetDirectoryName(basePath);
      if (directory != null && directory.Length != 0)
      {
        builder.Append(directory);
        builder.Append(System.IO.Path.DirectorySeparatorChar);
      }

      builder.Append(name);

      // Example: basePath "skins\blue.xml", resourceName "frame01.png", null extension, no flags
      // gives "skins\frame.png", because the "01" suffix is removed unless Outline is set.
      if ((flags & LookupFlags.Outline) == 0 && name.EndsWith("01"))
      {
        builder.Length -= 2;
      }

      if ((flags & LookupFlags.Numbered) != 0)
      {
        // Adds a two-digit format placeholder, so "skins\frame{0:d2}.png" later formatted with 3
        // becomes "skins\frame03.png".
        builder.Append("{0:d2}");
      }

      if (extension == null)
      {
        extension = System.IO.Path.GetExtension(resourceName);
      }

      builder.Append(extension);

      return builder.ToString();
    }
    
    // Returns the sub resource folder.
    public IImageResolver GetFolder(string name)
    {
      switch (name)
      {
        case ".":
          return this;

        default:
          // Only a folder backed by a resource manager can open a subfolder, and a folder opened
          // from a file name returns null here.
          if (this.resourceManager == null)
          {
            return null;
          }

          string path = System.IO.Path.GetDirectoryName(name);
          // Removes at most one leading "..\", so "..\shared\frame.xml" becomes "shared". A name
          // with no directory gives "", which reopens baseName by itself.
          if (path.StartsWith("..\\"))
          {
            path = path.Substring(3);
          }

          return new ResourceFolder(baseName, path);
      }
    }
    IImageResolver IImageResolver.GetFolder(string resourceName)
    {
      return GetFolder(resourceName);
    }

    // Dispose this resource folder
    public void Dispose()
    {
      // Setting the field to null means a repeated Dispose skips this step.
      if (resourceSet != null)
      {
        resourceSet.Dispose();
        resourceSet = null;
      }

      GetName();
      resourceManager = null;
    }
  }

  #endregion

  #region CompositeResourceStore

  // Composite resource store wrapper.
  internal sealed class CompositeResourceStore : IImageResolver
  {
    /// <summary>
    /// Insertion order sets lookup priority. Members that use sets[0] need at least one source
    /// added, or they throw ArgumentOutOfRangeException.
    /// </summary>
    private ArrayList sets = new ArrayList();

    // Add a resolver to internal list.
    internal void AddSource(IImageResolver assembly)
    {
      sets.Add(assembly);
    }
    
    // Get the icon by using resource name.
    public Icon GetIcon(string resourceName)
    {
      Icon icon, value = null;

      // Sources after the first hit are never queried, and an empty list gives null.
      foreach (IImageResolver assembly in sets)
      {
        icon = assembly.GetIcon(resourceName);
        if (icon != null)
        {
          value = icon;
          break;
        }
      }

      return value;
    }
    Icon IImageResolver.GetIcon(string resourceName)
    {
      return GetIcon(resourceName);
    }

    // Get the bitmap by using resource name.
    public Image LoadImage(string resourceName)
    {
      Image bitmap, value = null;

      foreach (IImageResolver assembly in sets)
      {
        bitmap = assembly.LoadImage(resourceName);
        if (bitmap != null)
        {
          value = bitmap;
          break;
        }
      }

      return value;
    }

    // Read bitmap count.
    public int ReadCount()
    {
      // Exists, every read and Close all go to the same first source, so they share that source's
      // reader position.
      return ((IImageResolver)sets[0]).ReadCount();
    }
    int IImageResolver.ReadCount()
    {
      return ReadCount();
    }

    public int ReadInt32()
    {
      return ((IImageResolver)sets[0]).ReadInt32();
    }

    // Read string.
    public string GetName()
    {
      // For a ResourceFolder source, the interface GetName maps to ReadText and reads the next
      // string from the stream.
      return ((IImageResolver)sets[0]).GetName();
    }

    // Open binary resource.
    public bool Exists(string resourceName)
    {
      return ((IImageResolver)sets[0]).Exists(resourceName);
    }

    // Close binary resource.
    public void Close()
    {
      ((IImageResolver)sets[0]).Close();
    }

    // Construct a image border resource name
    public string Format(string basePath, string resourceName, string extension, LookupFlags flags)
    {
      return ((IImageResolver)sets[0]).Format(basePath, resourceName, extension, flags);
    }

    // Returns the sub resource folder.
    public IImageResolver GetFolder(string name)
    {
      return ((IImageResolver)sets[0]).GetFolder(name);
    }

    // Dispose this resource store
    public void Dispose()
    {
      // Disposes each source in insertion order but does not clear the list.
      foreach (IDisposable set in sets)
      {
        set.Dispose();
      }
    }
  }

  #endregion
}
