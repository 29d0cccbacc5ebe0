/*
 * Loads culture-specific .resx resource sets for a class by name, locating each file with
 * FindOnPropath on the object obtained from ClrApi at construction and caching the result per
 * culture. Lookups fall back through parent cultures until the invariant culture, and
 * ReleaseAllResources closes and forgets every cached set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Resources;
using Progress.ClrBridge;
using Progress.Message;

namespace Progress.Util {

  public class ResourceManager : ComponentResourceManager {
    private IClrToPro _clrtopro;
    private Dictionary<CultureInfo, ResourceSet> _resourceSets;

    public ResourceManager(String className) {
      if (className == null)
        throw new NullReferenceException("Resource class name cannot be null");     
      if (className.Length == 0)
        throw new NullReferenceException("Resource class name cannot be empty");
      
      _resourceSets = new System.Collections.Generic.Dictionary<CultureInfo, ResourceSet>();
      // Dots become slashes, so "App.Forms.Main" yields base "App/Forms/Main" and file names such
      // as "App/Forms/Main.fr-FR.resx".
      this.BaseNameField = className.Replace(".", "/");
      _clrtopro = ClrApi.GetGuiOnlyClrToPro();
    }

    protected override String GetResourceFileName(CultureInfo culture) {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append(BaseNameField);

      // The invariant culture gets no suffix, giving "App/Forms/Main.resx".
      if (!culture.Equals(CultureInfo.InvariantCulture)) {
        sb.Append(".");
        sb.Append(culture.Name);
      }

      sb.Append(".resx");
      return sb.ToString();
    }

    protected override System.Resources.ResourceSet InternalGetResourceSet(CultureInfo culture,
                                                                           bool createIfNotExists,
                                                                           bool tryParents) {
      if (culture == null)
        throw new MissingManifestResourceException();
      
      ResourceSet set;
      // A miss leaves set null, which starts the file search.
      _resourceSets.TryGetValue(culture, out set);

      if (set == null) {
        String filename = GetResourceFileName(culture);
        String fullPath = _clrtopro.FindOnPropath(filename);

        if (!string.IsNullOrEmpty(fullPath) && File.Exists(fullPath))
          set = new System.Resources.ResXResourceSet(fullPath);
        else if (tryParents) {
          if (culture.Equals(CultureInfo.InvariantCulture))
            throw new MissingManifestResourceException(filename);

          // A set found for a parent is also cached under this culture, so the next call skips the
          // search; with tryParents false a missing file returns null and nothing is cached.
          set = InternalGetResourceSet(culture.Parent, createIfNotExists, tryParents);
        }
        if (set != null)
          _resourceSets[culture] = set;
      }

      return set;
    }

    public override void ReleaseAllResources() {
      lock (this) {       
        foreach (ResourceSet set in _resourceSets.Values) {
          set.Close();
        }

        _resourceSets.Clear();
      }

      base.ReleaseAllResources();
    }
    
  } // end of ResourceManager class
}  // end of Progress.Util namespace
