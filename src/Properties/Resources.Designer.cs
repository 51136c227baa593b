using System.Globalization;
using System.Resources;

namespace Reporting.Properties {
  /// <summary>
  /// The texts of Resources.resx, read by the "rep:" key of BaseReport.Localize. They are public,
  /// as Localize finds them by reflection.
  /// </summary>
  public class Resources {
    private static ResourceManager resourceManager;

    public static ResourceManager ResourceManager =>
      resourceManager ?? (resourceManager = new ResourceManager("Reporting.Properties.Resources", typeof(Resources).Assembly));

    public static CultureInfo Culture { get; set; }

    public static string Title => ResourceManager.GetString("Title", Culture);
  }
}
