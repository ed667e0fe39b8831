/*
 * Puts a shortcut into the current user's SendTo folder that starts com.milato.csshareexe.exe from
 * this program's own directory, named by the installed UI language. Main picks the link name, then
 * CreateShortcut builds and saves the .lnk through the Windows Script Host shell object. Any
 * exception is written to the event log as a warning.
 */
namespace com.milato.createsendtocontextentryexe
{
  using System;

  internal class Program
  {
    private static void Main(string[] args)
    {
      try
      {
        // The English name covers every language not matched below and a null culture.
        string linkFileName = "Send with Cryptshare";
        System.Globalization.CultureInfo uiCultureInfo = System.Globalization.CultureInfo.InstalledUICulture;
        if (uiCultureInfo?.TwoLetterISOLanguageName != null)
        {
          if (uiCultureInfo.TwoLetterISOLanguageName == "de")
            linkFileName = "Mit Cryptshare senden";
          else if (uiCultureInfo.TwoLetterISOLanguageName == "es")
            linkFileName = "Enviar con Cryptshare";
          else if (uiCultureInfo.TwoLetterISOLanguageName == "fr")
            linkFileName = "Envoyer avec Cryptshare";
          else if (uiCultureInfo.TwoLetterISOLanguageName == "it")
            linkFileName = "Invia con Cryptshare";
          else if (uiCultureInfo.TwoLetterISOLanguageName == "nl")
            linkFileName = "Verzenden met Cryptshare";
          else if (uiCultureInfo.TwoLetterISOLanguageName == "pt")
            linkFileName = "Enviar com Cryptshare";
          else if (uiCultureInfo.TwoLetterISOLanguageName == "sv")
            linkFileName = "Sänd med Cryptshare";
        }
        // Only the file name is localized; the description stays English. For a German UI the link
        // is "Mit Cryptshare senden.lnk".
        CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Windows\SendTo\" + linkFileName + ".lnk", GetAssemblyDirectory + @"\com.milato.csshareexe.exe", "Send with Cryptshare", GetAssemblyDirectory + @"\logo_cryptshare_64x64_blank.ico");
      }
      catch (Exception exception)
      {
        // Only the message is logged, not the stack trace.
        System.Diagnostics.EventLog.WriteEntry("CreateSendToContextEntry", exception.Message, System.Diagnostics.EventLogEntryType.Warning);
      }
    }

    private static void CreateShortcut(string linkTarget, string linkSource, string linkDescription, string iconLocation)
    {
      IWshRuntimeLibrary.WshShellClass shell = new IWshRuntimeLibrary.WshShellClass();
      // If the returned object is not an IWshShortcut, nothing is saved and no error is raised.
      IWshRuntimeLibrary.IWshShortcut link = shell.CreateShortcut(linkTarget) as IWshRuntimeLibrary.IWshShortcut;
      if (link != null)
      {
        link.TargetPath = linkSource;
        link.WindowStyle = 1; // Normal window
        link.Description = linkDescription;
        link.IconLocation = iconLocation;
        link.Save();
      }
    }

    public static string GetAssemblyDirectory
    {
      get
      {
        string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
        UriBuilder uri = new UriBuilder(codeBase);
        // CodeBase is a file URI, and the path keeps escapes such as %20, so unescaping restores
        // spaces before the directory is taken.
        string path = Uri.UnescapeDataString(uri.Path);
        return System.IO.Path.GetDirectoryName(path);
      }
    }
  }
}
