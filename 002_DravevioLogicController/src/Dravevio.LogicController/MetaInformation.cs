/*
 * Describes a logic module. MetaInformation holds typed title, description, keywords, version,
 * license and author fields with empty or 1.0 defaults. MetaInformationAttribute carries the same
 * fields as strings, with Keywords as a single string.
 */
namespace Dravevio.LogicController
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class MetaInformation
  {
    public string Title { get; set; }
    public string Description { get; set; }
    public IEnumerable<string> Keywords { get; set; }
    public Version Version { get; set; }
    public string LicenseAgreement { get; set; }
    public string Author { get; set; }

    public MetaInformation()
    {
      Title = String.Empty;
      Description = String.Empty;
      Version = new Version(1, 0);
      LicenseAgreement = String.Empty;
      Author = String.Empty;
      Keywords = Enumerable.Empty<string>();
    }

    /// <summary>
    /// Null or empty text gives 1.0, matching the constructor default. Any other text goes to
    /// Version.Parse, which throws on malformed input such as "abc".
    /// </summary>
    public static Version GetVersion(string versionString)
    {
      if (string.IsNullOrEmpty(versionString))
      {
        return new Version(1, 0);
      }
      return Version.Parse(versionString);
    }
  }

  /// <summary>
  /// create meta information for logic modules
  /// </summary>
  public class MetaInformationAttribute : Attribute
  {
    public string Title { get; set; }
    public string Description { get; set; }
    public string Keywords { get; set; }
    public string Version { get; set; }
    public string LicenseAgreement { get; set; }
    public string Author { get; set; }
    /// <summary>
    /// The defaults keep every string property non-null.
    /// </summary>
    public MetaInformationAttribute()
    {
      Title = String.Empty;
      Description = String.Empty;
      Version = String.Empty;
      LicenseAgreement = String.Empty;
      Author = String.Empty;
      Keywords = String.Empty;
    }
  }
}
