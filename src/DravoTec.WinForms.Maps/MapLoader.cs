/*
 * Resolves a map file name to an existing path, then loads an SVG map into annotation objects and
 * MapElement entries for a MapGallery. ReadMap copies the source into memory one character at a
 * time. On the way it drops the DOCTYPE public identifier and the default xmlns attributes of the
 * svg tag, then loads the result into an XmlDocument. CleanupElements walks the svg group found by
 * SvgMapLoader: ParseMapObjectCollection turns each region group into a shape and a label, records
 * a MapElement for it through ParseObjectText, and recurses into nested regions. The gallery's
 * annotation list, the element collection and the deepest nesting level are shared state that each
 * load rebuilds.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Collections;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Maps;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps
{
  internal class MapLoader
  {
    private MapGallery _gallery;
    private bool _isDesignMode;
    private XmlDocument _xmlMap;
    private string _workingPath;
    /// <summary>
    /// Deepest parentSubCount of any element created by the last load; top-level regions are depth
    /// 0, and -1 means no element was created.
    /// </summary>
    private int _SubDepth;
    /// <summary>
    /// Recreated on every load, so no parser state carries from one map to the next.
    /// </summary>
    private SvgMapLoader _xmlLoader;
    /// <summary>
    /// The gallery's annotation list; each successful parse clears it and adds the top-level shapes
    /// and labels to it.
    /// </summary>
    private AnnotationList _arrayOfObjects;
    /// <summary>
    /// Result of the last load; replaced only after the XML loads, so an error swallowed in ReadMap
    /// leaves the previous collection here.
    /// </summary>
    private MapElementCollection _mapElements;

    public MapLoader(MapGallery mapArea)
    {
      _gallery = mapArea;
      _arrayOfObjects = _gallery.AnnotationObjectsList;
      _isDesignMode = _gallery.Map.IsDesignMode;
      _xmlMap = new XmlDocument();
      _SubDepth = -1;
      // When this is null, GetWorkingPath skips the library lookup.
      _workingPath = ProductInfo.GetSubdirectory(Path.Combine("Extensions", "Maps"));
    }

    public int DeepestLevel
    {
      get { return _SubDepth; }
    }

    /// <summary>
    /// Used only outside design mode. filenameResult is written even when the file is missing, so
    /// callers rely on the return value, not on the string.
    /// </summary>
    private bool GetStartupPath(string filename, ref string filenameResult)
    {
        if (!_isDesignMode)
        {
            filenameResult = MapGallery.CombineWithStartupPath(filename);
            return File.Exists(filenameResult);
        }

        return false;
    }

    /// <summary>
    /// Returns false without touching filenameResult when path is null.
    /// </summary>
    private bool CheckPath(string path, string filename, ref string filenameResult)
    {
        if (path != null)
        {
            filenameResult = Path.Combine(path, filename);
            return File.Exists(filenameResult);
        }
        return false;
    }

    /// <summary>
    /// Looks in the Library folder below the working path, e.g. US/file.svg is tried as
    /// Library/US/file.svg under it.
    /// </summary>
    private bool GetWorkingPath(string filename, ref string filenameResult)
    {
        if (_workingPath != null)
        {
            filenameResult = Path.Combine(_workingPath, Path.Combine("Library", filename));
            return File.Exists(filenameResult);
        }
        return false;
    }

    /// <summary>
    /// Last resort: drops every folder from the name and looks for the bare file name in the
    /// startup path, e.g. US/file.svg is tried as file.svg. Unlike GetStartupPath it also runs in
    /// design mode; a name with no separator returns false.
    /// </summary>
    private bool ParseExe(string filename, ref string filenameResult)
    {
        int i = filename.LastIndexOf(Path.DirectorySeparatorChar);
        if (i >= 0)
        {
            filenameResult = MapGallery.CombineWithStartupPath(filename.Substring(i + 1));
            return File.Exists(filenameResult);
        }
        return false;
    }

    /// <summary>
    /// Tries, in order, a rooted name, startupPath, the application startup path, the library
    /// folder, then the bare file name in the startup path; the first existing file wins, and null
    /// means none was found.
    /// </summary>
    public string ResolveMapPath(string filename, string startupPath)
    {
        // Map names are written with Windows separators (US\file.svg); they name the same
        // folders on other systems.
        if (filename != null)
            filename = filename.Replace('\\', Path.DirectorySeparatorChar);
        string fullPath = filename;
        // A rooted name is returned as given, without checking that the file exists.
        bool found = Path.IsPathRooted(filename);

        // Try to find in startup directory
        if (!found && startupPath != null)
        {
            found = CheckPath(startupPath, filename, ref fullPath);
        }

        // find in startup path
        if (!found)
        {
            found = GetStartupPath(filename, ref fullPath);
        }

        // find in working path
        if (!found)
        {
            found = GetWorkingPath(filename, ref fullPath);
        }

        if (!found)
        {
            found = ParseExe(filename, ref fullPath);
        }

        if (found)
        {
            return fullPath;
        }

        return null;
    }

    /// <summary>
    /// If ReadMap returns without loading (a null path, or a missing file in design mode), this
    /// returns the collection from the previous successful load, or null if there was none.
    /// </summary>
    public MapElementCollection LoadMap(string fileName)
    {
      ReadMap(fileName);

      return _mapElements;
    }
      
    #region WriteFiles

    /// <summary>
    /// Single pass with a look-ahead of up to three held characters in target; pending means they
    /// may start "PUB" or "&lt;sv" and are not written yet. When "PUBL" completes, the held
    /// characters are dropped and everything up to the next '[' or '&gt;' is skipped. So
    /// &lt;!DOCTYPE svg PUBLIC "..." "..."&gt; becomes &lt;!DOCTYPE svg &gt;, with no external
    /// identifier left to resolve.
    /// </summary>
    private void ReadMap(object path)
    {
      StreamReader reader = null;
      int n;
      char[] buffer;
      char[] target;
      int targetIndex;
      bool processing, skipping, pending;
      char value;
      // The filtered text is buffered here and parsed only after the whole source has been read.
      MemoryStream fromStream = new MemoryStream();

      try
      {
        StreamWriter destination = new StreamWriter(fromStream);
        reader = new StreamReader((string)path);
        buffer = new char[1];
        target = new char[3];
        targetIndex = 0;
        processing = true;
        skipping = false;
        pending = false;

        while (true)
        {
          n = reader.Read(buffer, 0, 1);
          // processing turns false once the svg tag is handled; from then on every character is
          // copied unchanged.
          if (processing)
          {
            if (skipping)
            {
              // skip the public identifier of the document type
              if (buffer[0] == '[' || buffer[0] == '>')
                skipping = false;
            }
            else
            {
              value = buffer[0];
              switch (value)
              {
                // '<' or 'P' starts a candidate match. A second one while a match is pending
                // flushes the held characters and is then written as plain text, not held.
                case '<':
                case 'P':
                  if (!pending)
                  {
                    target[0] = value;
                    targetIndex = 1;
                    pending = true;
                  }
                  else
                  {
                    pending = CopyFile(ref destination, ref targetIndex, ref target);
                  }
                  break;

                // 'U' extends only a held "P"; after any other held prefix it flushes, and with
                // nothing held it is written as is.
                case 'U':
                  if (pending)
                  {
                    if (target[0] == 'P')
                    {
                      target[1] = 'U';
                      targetIndex = 2;
                    }
                    else
                    {
                      pending = CopyFile(ref destination, ref targetIndex, ref target);
                    }
                  }
                  break;

                case 'B':
                  if (pending)
                  {
                    if (target[0] == 'P' && target[1] == 'U')
                    {
                      target[2] = 'B';
                      targetIndex = 3;
                    }
                    else
                    {
                      pending = CopyFile(ref destination, ref targetIndex, ref target);
                    }
                  }
                  break;

                // On "PUB" plus 'L', targetIndex is zeroed before CopyFile, so "PUB" is discarded
                // and skipping begins with this 'L'. Any other held prefix is flushed.
                case 'L':
                  if (pending)
                  {
                    if (target[0] == 'P' && target[1] == 'U' && target[2] == 'B')
                    {
                      skipping = true;
                      targetIndex = 0;
                    }
                    pending = CopyFile(ref destination, ref targetIndex, ref target);
                  }
                  break;

                // S in either case continues a held '<'; the held letters are stored lowercase for
                // the comparisons that follow.
                case 'S':
                case 's':
                  if (pending)
                  {
                    if (target[0] == '<')
                    {
                      target[1] = 's';
                      targetIndex = 2;
                    }
                    else
                    {
                      pending = CopyFile(ref destination, ref targetIndex, ref target);
                    }
                  }
                  break;

                case 'V':
                case 'v':
                  if (pending)
                  {
                    if (target[0] == '<' && target[1] == 's')
                    {
                      target[2] = 'v';
                      targetIndex = 3;
                    }
                    else
                    {
                      pending = CopyFile(ref destination, ref targetIndex, ref target);
                    }
                  }
                  break;

                // On the last letter of "<svg", CopyAttributes writes the rest of the tag and
                // processing stops. The continue skips the write below, because CopyAttributes has
                // already written this character.
                case 'G':
                case 'g':
                  if (pending)
                  {
                    if (target[0] == '<' && target[1] == 's' && target[2] == 'v')
                    {
                      skipping = false;
                      processing = false;
                      pending = CopyAttributes(buffer, ref reader, ref destination, ref targetIndex, ref target);
                      continue;
                    }
                    pending = CopyFile(ref destination, ref targetIndex, ref target);
                  }
                  break;

                default:
                  if (pending)
                    pending = CopyFile(ref destination, ref targetIndex, ref target);
                  break;
              }
            }
          }

          if (n == 0)
            break;

          // Held look-ahead characters and skipped DOCTYPE text are not written here; CopyFile
          // writes the held ones if the match fails.
          if (!skipping && !pending)
            destination.Write(buffer, 0, n);
        }

        // Flush moves the writer's buffered text into fromStream, and the rewind lets XmlDocument
        // read it from the start.
        destination.Flush();
        fromStream.Seek(0, SeekOrigin.Begin);
        _xmlMap.Load(fromStream);
        // Runs only after the XML loads; a parse error leaves the previous elements in place.
        CleanupElements();
      }
      catch (DirectoryNotFoundException)
      {
        // In design mode a missing folder or file is ignored and the previous result stays.
        if (!_isDesignMode)
          throw new DirectoryNotFoundException("The directory name you are trying to load " + (string)path + " was not found.");
      }
      catch (FileNotFoundException)
      {
        if (!_isDesignMode)
          throw new FileNotFoundException("The file name you are trying to load " + (string)path + " was not found.");
      }
      catch (XmlException e)
      {
        // A markup or argument error during parsing is reported as a malformed region is. Only a
        // name that did not resolve (a null path) makes LoadMap return null.
        CleanupMemoryStream(fromStream);
        throw new MapSourceException("The map file " + (string)path + " cannot be read: " + e.Message, e);
      }
      catch (ArgumentException e)
      {
        CleanupMemoryStream(fromStream);
        // A null path, which StreamReader rejects with an ArgumentException, is swallowed; any
        // other argument error becomes a MapSourceException.
        if (path != null)
          throw new MapSourceException("The map file " + (string)path + " cannot be read: " + e.Message, e);
      }
      finally
      {
        if (reader != null)
          reader.Close();
      }
    }

    /// <summary>
    /// Writes the held characters, if any, clears target and returns false, so callers assign the
    /// result to pending to end a match. With targetIndex 0 nothing is written, which the "PUBL"
    /// case relies on to drop "PUB".
    /// </summary>
    private bool CopyFile(ref StreamWriter destination, ref int targetIndex, ref char[] target)
    {
      if (targetIndex > 0)
      {
        destination.Write(target, 0, targetIndex);
      }
      targetIndex = 0;
      target[0] = target[1] = target[2] = (char)0;
      return false;
    }

    /// <summary>
    /// Copies the rest of the svg opening tag up to and including '&gt;', removing every attribute
    /// that starts with "xmlns=" so the document loads without a default namespace and element names
    /// match plain "g", "path" and so on. For example " width=1 xmlns=a&gt;" becomes " width=1
    /// &gt;".
    /// </summary>
    private bool CopyAttributes(char[] last, ref StreamReader source, ref StreamWriter destination, ref int targetIndex, ref char[] target)
    {      
      bool result;
      char[] last1;
      StringBuilder buffer;
      // Flushes the held "<sv" first so the tag name is written in order before its last letter.
      result = CopyFile(ref destination, ref targetIndex, ref target);
      // last is the one-character read buffer, still holding the final letter of "svg".
      destination.Write(last, 0, last.Length);
      last1 = new char[1];
      buffer = new StringBuilder();
      do
      {
        // Reads until '>' or until the stream ends.
        if (source.Read(last1, 0, 1) == 0)
          break;
        // copy line to total line
        buffer.Append(last1);
      }
      while (last1[0] != '>');

      string str = buffer.ToString();
      string newStr = "";
      // Worked example: for ' width="1" xmlns="a" height="2">', the text before xmlns= is kept and
      // the declaration is cut up to the following space. The rest is then appended, giving '
      // width="1"  height="2">'. Only "xmlns=" matches, so prefixed declarations such as
      // xmlns:xlink stay.
      int beginNameSpace = str.IndexOf("xmlns=");
      int beginString = 0;
      while (beginNameSpace != -1)
      {
        // The cut ends at the next space, or at '>' when the declaration is the last attribute;
        // that space or '>' is itself kept.
        int endNameSpace = str.IndexOf(' ', beginNameSpace);
        if (endNameSpace == -1)
        {
          endNameSpace = str.IndexOf(">", beginNameSpace);
        }
        newStr += str.Substring(beginString, beginNameSpace - beginString);
        if (endNameSpace != -1)
        {
          beginString = endNameSpace;
        }
        else
        {
          // When neither a space nor '>' follows, the file ended inside the tag and the
          // declaration runs to its end.
          beginString = str.Length;
        }
        beginNameSpace = str.IndexOf("xmlns=", beginString);
      }
      newStr += str.Substring(beginString);
      destination.Write(newStr);
      return result;
    }

    private void CleanupMemoryStream(MemoryStream stream)
    {}

    #endregion
													
    #region LoadSVG

    #region Cleanup

    /// <summary>
    /// Resets all load state from _xmlMap: a new element collection, an emptied annotation list,
    /// depth -1 and a fresh SvgMapLoader. If no svg group is found, the collection stays empty.
    /// </summary>
    private void CleanupElements()
    {
      _mapElements = new MapElementCollection(_gallery);

      _arrayOfObjects.Clear();
      _SubDepth = -1;
      _xmlLoader = new SvgMapLoader(_gallery);

      ArrayList elements = new ArrayList();
      if (ParseAnnotationObjects(elements))
      {
        _mapElements.AddRange((MapElement[])elements.ToArray(typeof(MapElement)));
        // Elements are added only after the whole tree is parsed, so _SubDepth is final when the
        // detail flags are set.
        _mapElements.UpdateMaxDetailFlags(_SubDepth);
      }
    }

    /// <summary>
    /// Parsing starts at the svg group with parent index -1 and depth 0, so top-level elements have
    /// no parent. Text is sized before group bounds are recalculated, so the bounds include the
    /// fitted text.
    /// </summary>
    private bool ParseAnnotationObjects(ArrayList objects)
    {
      XmlNode xmlNode = _xmlLoader.FindSvgGroup(_xmlMap);

      if (xmlNode != null)
      {
        ParseMapObjectCollection(objects, _arrayOfObjects,
                                  xmlNode, -1, 0);
        VerifyAnnotationLocationDisplaySize();
        VerifyObjectBounds();
        return true;
      }
      else
      {
        return false;
      } 
    }

    private void VerifyAnnotationLocationDisplaySize()
    {
      foreach(AnnotationObject temp in _arrayOfObjects)
        VerifyTextBounds(temp);
    }

    /// <summary>
    /// Recurses through nested groups and sizes every text annotation to fit; other object types
    /// are left unchanged.
    /// </summary>
    private void VerifyTextBounds(AnnotationObject annotationObj)
    {
      AnnotationText annotationText;

      AnnotationGroup annotationGroup =  annotationObj as AnnotationGroup;
      if (annotationGroup != null)
      {
        foreach(AnnotationObject tempObj in annotationGroup.List)
          VerifyTextBounds(tempObj);
        return;
      }
        
      annotationText = annotationObj as AnnotationText;
      if (annotationText != null)
      {          
        annotationText.SizeToFit();
        return;
      }
    }

    private void VerifyObjectBounds()
    {
      foreach(AnnotationObject temp in _arrayOfObjects)
        ExpandBounds(temp);
    }

    /// <summary>
    /// Post-order: children are handled first, so each group's RecalcBounds sees the updated bounds
    /// of its nested groups. Non-group objects are not changed.
    /// </summary>
    private void ExpandBounds(AnnotationObject annotationObj)
    {
      AnnotationGroup annotationGroup =  annotationObj as AnnotationGroup;
      if (annotationGroup != null)
      {
        foreach (AnnotationObject tempObj in annotationGroup.List)
          ExpandBounds(tempObj);
        annotationGroup.RecalcBounds();
      }
    }

    #endregion
    
    #region XML Loader

    /// <summary>
    /// Always throws, so code after a LogError call does not run. The region name is the trimmed
    /// InnerText of the node, which joins the text of all its descendants.
    /// </summary>
    private void LogError(XmlNode errorNode, string message)
    {
      string errorMessage = string.Format("\r\nRegion Name : {0}\r\n{1}", errorNode.InnerText.Trim(), message);
      throw new MapSourceException(errorMessage);
    }

    /// <summary>
    /// Each child of node is either a shape or text added directly to objectList, or a region. A
    /// region is a group holding one shape (or shape group) and one label, or up to two nested
    /// groups. Each region becomes a MapElement whose parent is index and whose depth is
    /// parentSubCount. A nested group that itself holds groups is parsed recursively into
    /// elementGroup.List, with the new element's index as parent. The per-region state below lives
    /// outside the loop and is reset after each region.
    /// </summary>
    private void ParseMapObjectCollection( ArrayList array,
                                            AnnotationListBase objectList,
                                            XmlNode node, int index, int parentSubCount)
    {
      XmlNode xmlNode;
      bool isGroupNode;
      bool hasSubGroup;
      string type;
      int groupCount;
      string childType;
      bool textFound;

      AnnotationObject textObject = null;
      AnnotationObject shapeObject = null;
      AnnotationGroup elementGroup = null;
      AnnotationGroup shapeGroup = null;
      AnnotationGroup textGroup = null;
      bool textWithPath = false;
      string textContents = null;
      XmlNode subGroupNode = null;
      // Set by each CreateTextAnnotation call and passed to ParseObjectText, which resets it to
      // Secondary.
      MapSelectionMode fontMode = MapSelectionMode.Secondary;

      string idProperty = _xmlLoader.GetId(node);

      foreach (XmlNode subNode in node.ChildNodes)
      {
        xmlNode = subNode;
        if (xmlNode.NodeType == XmlNodeType.SignificantWhitespace)
          continue;

        // Each "G" child, compared in the gallery's culture, replaces the container's id; a group
        // under another element name keeps the last id.
        if (SvgMapLoader.EqualsUpperInCulture(xmlNode.Name, "G", _gallery.Culture))
          idProperty = _xmlLoader.GetId(xmlNode);

        hasSubGroup = false;
        isGroupNode = false;
        type = xmlNode.Name.ToUpperInvariant();

        switch (type)
        {
          case "POLYLINE":
          case "POLYGON":
            objectList.Add(_xmlLoader.ParsePolyline(xmlNode));
            break;

          case "PATH":
            objectList.Add(_xmlLoader.ParsePath(xmlNode));
            break;

          case "LINE":
            objectList.Add(_xmlLoader.ParseLine(xmlNode));
            break;

          case "RECT":
            objectList.Add(_xmlLoader.ParseRectangle(xmlNode));
            break;

          // Stray text outside a region is still added, but its text and font mode are restored so
          // they do not become the label of the next region.
          case "TEXT":
            {
              string tempText = textContents;
              MapSelectionMode tempMode = fontMode;
              AnnotationText tempobj = _xmlLoader.CreateTextAnnotation(xmlNode, out textContents, out fontMode);
              objectList.Add(tempobj);
              textContents = tempText;
              fontMode = tempMode;
              break;
            }

          // Any other element name, including G, is handled as a region below; an element with no
          // children is skipped.
          default:
            isGroupNode = true;
            break;
        }

        if (!isGroupNode || !xmlNode.HasChildNodes)
          continue;

        // Group
        groupCount = -1;
        childType = string.Empty;
        textFound = false;

        foreach (XmlNode childNode in xmlNode.ChildNodes)
        {
          if (childNode.NodeType == XmlNodeType.SignificantWhitespace)
            continue;

          childType = childNode.Name.ToUpperInvariant();

          switch (childType)
          {
            case "LINE":
            case "POLYLINE":
            case "POLYGON":
            case "PATH":
            case "RECT":
              {
                // A region may hold only one direct shape; a second one, or one after a shape
                // group, is an error.
                if (shapeObject != null || shapeGroup != null)
                {
                  LogError(xmlNode, "AAAAA More than one Polygon not within a Group");
                  break;
                }

                AnnotationObject gobj;
                if (childType == "PATH")
                  gobj = _xmlLoader.ParsePath(childNode);
                else if (childType == "POLYLINE" || childType == "POLYGON")
                  gobj = _xmlLoader.ParsePolyline(childNode);
                else if (childType == "LINE")
                  gobj = _xmlLoader.ParseLine(childNode);
                else
                  gobj = _xmlLoader.ParseRectangle(childNode);

                // When a parser returns exactly an AnnotationGroup, it is kept as the shape group
                // rather than as a single shape.
                if (gobj != null && gobj.GetType() == typeof(AnnotationGroup))
                  shapeGroup = (AnnotationGroup)gobj;
                else
                  shapeObject = gobj;
                break;
              }

            // The direct text supplies textContents and fontMode for the region's MapElement.
            case "TEXT":
              if (textObject != null)
                LogError(xmlNode, "More than one Text not within a Group");
              else
                textObject = _xmlLoader.CreateTextAnnotation(childNode, out textContents, out fontMode);
              break;

            case "G":
              {
                groupCount++;
                // hadSubGroup records whether an earlier nested group already held groups, before
                // this one is scanned.
                bool hadSubGroup = hasSubGroup;
                bool groupHasText = false;

                // Scans this group's children unless a sub-grouped sibling and text were both seen
                // already. Text marks it as a label group; a G child marks it as holding
                // sub-regions and makes it the node to recurse into.
                if (!hasSubGroup || !textFound)
                {
                  foreach (XmlNode grandChild in childNode)
                  {
                    if (SvgMapLoader.EqualsUpperInCulture(grandChild.Name, "TEXT", _gallery.Culture))
                      groupHasText = textFound = true;

                    if (SvgMapLoader.EqualsUpperInCulture(grandChild.Name, "G", _gallery.Culture))
                    {
                      hasSubGroup = true;
                      subGroupNode = childNode;
                    }
                  }
                }

                // A fresh container for each nested group; the last one created becomes the parent
                // group of the sub-regions.
                elementGroup = new AnnotationGroup();
                if (groupCount > 1)
                  LogError(xmlNode, "Too Many Groups for one Section");

                // A nested group is read as content when no sub-regions have been seen, or when
                // text was found. With text it becomes the label group and textFound is cleared
                // for the next sibling; otherwise it becomes the shape group.
                if (!(hadSubGroup || hasSubGroup) || textFound)
                {
                  AnnotationGroup currentGroup;
                  if (groupHasText || textFound)
                  {
                    textGroup = new AnnotationGroup();
                    currentGroup = textGroup;
                    textFound = false;
                  }
                  else
                  {
                    shapeGroup = new AnnotationGroup();
                    currentGroup = shapeGroup;
                  }

                  bool textAdded = false;
                  foreach (XmlNode groupChild in childNode)
                  {
                    if (groupChild.NodeType == XmlNodeType.SignificantWhitespace)
                      continue;

                    string groupChildType = groupChild.Name.ToUpperInvariant();
                    switch (groupChildType)
                    {
                      case "LINE":
                        currentGroup.List.Add(_xmlLoader.ParseLine(groupChild));
                        break;

                      case "POLYLINE":
                      case "POLYGON":
                        currentGroup.List.Add(_xmlLoader.ParsePolyline(groupChild));
                        break;

                      case "PATH":
                        currentGroup.List.Add(_xmlLoader.ParsePath(groupChild));
                        break;

                      case "RECT":
                        currentGroup.List.Add(_xmlLoader.ParseRectangle(groupChild));
                        break;

                      case "TEXT":
                        if (textAdded)
                          LogError(xmlNode, "More than one Text within a Group");
                        // Group text is created with the extra true argument and sets
                        // textWithPath, which ParseObjectText copies to the element.
                        currentGroup.List.Add(_xmlLoader.CreateTextAnnotation(groupChild, out textContents, out fontMode, true));
                        textAdded = true;
                        textWithPath = true;
                        break;
                    }
                  }
                }

                // A second nested group is allowed only once some text has supplied textContents.
                if (groupCount == 1 && textContents == null)
                  LogError(xmlNode, "Too Many Groups and no Text");
                break;
              }
          }
        }

        // A region with sub-regions needs a label, taken from the text group when there is no
        // direct text.
        if (hasSubGroup)
        {
          if (textGroup == null && textObject == null)
            LogError(xmlNode, "Missing Text for Group");

          textWithPath = true;
          if (textObject == null && textGroup != null)
            textObject = textGroup;

          // The returned index is the new element's position in array and becomes the ParentIndex
          // of every sub-region.
          int subnode = ParseObjectText(array, idProperty, textContents, elementGroup, textObject, index, parentSubCount,
            ref textWithPath, ref fontMode);
          // elementGroup is added before the recursion fills its List, so this same group receives
          // the sub-regions' shapes and labels.
          objectList.Add(elementGroup);
          if (textObject != null)
            objectList.Add(textObject);

          // Depth grows by one per nesting level: top-level regions are at 0 and their sub-regions
          // at 1. ParseObjectText keeps the maximum in _SubDepth.
          ParseMapObjectCollection(array, elementGroup.List, subGroupNode, subnode, parentSubCount + 1);

          // Region state is reset here, so it does not carry into the next sibling
          // region.
          shapeGroup = null;
          textContents = null;
          textGroup = null;
          textObject = null;
          shapeObject = null;
        }
        else
        {
          // A plain region needs both a shape and a label; when both are missing, the message
          // names the shape.
          bool hasShape = shapeGroup != null || shapeObject != null;
          bool hasText = textGroup != null || textObject != null;

          if (!hasShape || !hasText)
          {
            string message = "Missing ";
            if (!hasShape)
              message += "Polygon ";
            else
              message += "Text ";
            LogError(xmlNode, message + "within a Group");
          }

          if (hasShape && hasText)
          {
            // For both the shape and the label, a group is used in preference to a single object.
            AnnotationObject shape = shapeGroup != null ? shapeGroup : shapeObject;
            AnnotationObject label = textGroup != null ? textGroup : textObject;

            ParseObjectText(array, idProperty, textContents, shape, label, index, parentSubCount,
              ref textWithPath, ref fontMode);
            objectList.Add(shape);
            objectList.Add(label);

            textGroup = null;
            shapeGroup = null;
            textObject = null;
            shapeObject = null;
            textContents = null;
          }
        }
      }
    }

    /// <summary>
    /// Builds one MapElement, appends it to elements and returns its index. A non-null id replaces
    /// the text in both name arguments, and the first argument has CR LF pairs turned into spaces.
    /// font and useSVG are reset through ref to Secondary and false, so the caller's next region
    /// starts clean.
    /// </summary>
    private int ParseObjectText(ArrayList elements, string id, string text, AnnotationObject objGlobal, AnnotationObject objPart, int index, int parentSubCount, ref bool useSVG, ref MapSelectionMode font)
    {
      // The id takes precedence over the text
      if (id != null)
        text = id;

      MapElement element = new MapElement(_gallery, _gallery.Culture, ValidateString(text), text, objGlobal, objPart, parentSubCount);

      element.ParentIndex = index;
      element.ElementFont = font;
      // Only a Primary font mode copies the element's Font into SvgFont.
      if (font == MapSelectionMode.Primary)
        element.SvgFont = element.Font;

      font = MapSelectionMode.Secondary;
      element.TextWithPath = useSVG;
      useSVG = false;
      // Tracks the deepest nesting seen; DeepestLevel reads it back.
      _SubDepth = Math.Max(_SubDepth, parentSubCount);
      return elements.Add(element);
    }

    /// <summary>
    /// Only CR LF pairs are replaced, e.g. "North\r\nWest" becomes "North West"; a lone CR or LF
    /// stays.
    /// </summary>
    private string ValidateString(string stringToValidate)
    {
      stringToValidate = stringToValidate.Replace("\r\n", " ");
      return stringToValidate;
    }

    #endregion XML Loader
    #endregion LoadSVG
  }
}
