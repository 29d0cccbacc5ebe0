/*
 * Loads a .resx resource set from a file, either directly or by searching a list of directories
 * split on configurable separator characters.
 */
using System;
using System.IO;
using System.Resources;
using System.Text;
using Progress.Message;

namespace Progress.Util {
  public sealed class ResourceHelper {
    /// <summary>
    /// Shared by every caller; setting PathSeparators replaces it for all later searches.
    /// </summary>
    static char[] separators = new char[] { ',', ';' };

    public static char[] PathSeparators {
      set {
        separators = value;
      }
      get {
        return separators;
      }
    }


    public static System.Resources.ResXResourceSet Load(String filename,
                                                        String path) {
      System.Resources.ResXResourceSet resSet = null;

      // A null filename finds nothing and reaches the FileNotFoundException below; a null or empty
      // path means filename is checked as given.
      if (filename != null)
        if (!String.IsNullOrEmpty(path)) {
          String fName = null;
          fName = IsFileInPath(filename, path);

          if ((fName != null) && (!fName.Equals("")))
            resSet = new System.Resources.ResXResourceSet(fName);
        }
        else
          if (File.Exists(filename))
            resSet = new System.Resources.ResXResourceSet(filename);

      if (resSet == null) 
        throw new FileNotFoundException(filename);

      return resSet;
    }

    /// <summary>
    /// Returns the first directory/filename pair that exists, or an empty string; an empty segment
    /// means the current directory, so "a;;b" tries a, then ., then b.
    /// </summary>
    static String IsFileInPath(String filename, String path) {
      String fileNameInPath = "";

      if (path != null) {
        String[] paths = path.Split(PathSeparators);

        foreach (String p in paths) {
          if (p != null) {
            StringBuilder fullpath = new StringBuilder();
            fullpath.Append((p == "") ? "." : p);
            fullpath.Append(Path.DirectorySeparatorChar);
            fullpath.Append(filename);

            if (File.Exists(fullpath.ToString())) {
              fileNameInPath = fullpath.ToString();
              break;
            }
          }
        }
      }

      return fileNameInPath;
    }

  } // end of ResourceHelper class
}  // end of Progress.Util namespace
