/*
 * Produces the script and stylesheet URLs and the inline JavaScript that a configurator page emits
 * so the browser-side configurator can start. Every local URL is built from a WebPath root plus a
 * variance query suffix, so changing a variance value makes browsers fetch the resources again.
 * The two inline-script methods turn site settings and per-user state into global JavaScript
 * variables, filling their sub-parts from the private builder methods at the bottom.
 * GetInitScriptFiles also writes the chosen formatting cultures into the user state, so its
 * enumeration has a side effect beyond the URLs it yields.
 */
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Security;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
  /// <summary>
  /// Its only state is the static variance suffix, read once when the instance is created, so every
  /// URL from one instance carries the same suffix.
  /// </summary>
  internal sealed class ConfigSurfaceHelper
  {
    /// <summary>
    /// Each script or stylesheet path below ends in '?', and this value is appended after it as the
    /// cache-busting query string.
    /// </summary>
    private readonly string _staticVariance = GlobalState.StaticResourceVarianceParameter;

    /// <summary>
    /// A lazy iterator, so the SignalR setting and the browser check run when the sequence is
    /// enumerated, not when the method is called. The yield order is the load order: jQuery comes
    /// first because the SignalR client and jQuery UI plugins extend it.
    /// </summary>
    public IEnumerable<string> GetAutoLoadScriptFiles()
    {
      yield return WebPath.GetPath(WebPathEntry.Configurator, "JQuery.ashx?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "jquery.signalR-2.2.1.min.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "jquery-ui-1.11.2.min.js?", WebPathType.Bin) + _staticVariance;

      // The same flag decides whether GetAutoLoadInlineScript sets EXP_SIGNALR to a path or to an
      // empty string, so the hubs script and that variable stay in step.
      if (WebConfiguratorSettings.EnableSignalR)
        yield return WebPath.GetPath(WebPathEntry.Signalr, "hubs?", WebPathType.Bin) + _staticVariance;

      // IE polyfills
      if (ClientBrowser.IsIE(ClientBrowser.GetCurrentRequestBrowser()))
      {
        yield return WebPath.GetPath(WebPathEntry.Scripts, "es6-shim/es6-shim.min.js?", WebPathType.Bin) + _staticVariance;
        yield return WebPath.GetPath(WebPathEntry.Scripts, "fetch/fetch.min.js?", WebPathType.Bin) + _staticVariance;
      }

      yield return WebPath.GetPath(WebPathEntry.Scripts, "angular/angular.min.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "react/react.min.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "react/react-dom.min.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "Components.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "JSUI.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "JSObjects.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "WebConfig.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "WindowUtil.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.UserInterface, "EditBuffer.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "Tooltip.js?", WebPathType.Bin) + _staticVariance;

      yield return WebPath.GetPath(WebPathEntry.Scripts, "moment/moment.min.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.Scripts, "moment/moment-timezone-with-data.min.js?", WebPathType.Bin) + _staticVariance;

      yield return WebPath.GetPath(WebPathEntry.UserInterface, "Calendar/Calendar.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.UserInterface, "ComboBox/ComboBox.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.UserInterface, "SearchBox/SearchBox.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.UserInterface, "ScrollBar/jquery.mousewheel.min.js?", WebPathType.Bin) + _staticVariance;
      yield return WebPath.GetPath(WebPathEntry.UserInterface, "ScrollBar/jquery.mCustomScrollbar.js?", WebPathType.Bin) + _staticVariance;
      // Uses the language variance instead of the static one, so this resource is fetched again
      // when the language resources change rather than when static files change.
      yield return WebPath.GetPath(WebPathEntry.Configurator, "Strings.ashx?", WebPathType.Bin) + GlobalState.LanguageResourceVarianceParameter;
    }

    /// <summary>
    /// With customOnly set, only the files auto-loaded from the CPQ styles folder are yielded, and
    /// the jQuery UI sheet, the theme sheet and the configured stylesheet list are skipped.
    /// </summary>
    public IEnumerable<string> GetAutoLoadCssFiles(bool customOnly = false)
    {
      if (!customOnly)
      {
        yield return WebPath.GetPath(WebPathEntry.Scripts, "jquery-ui-1.11.2.min.css?", WebPathType.Bin) + _staticVariance;
        yield return $"{WebPath.GetPath(WebPathEntry.Theme, WebPathType.Bin)}/{ExpSettings.Site.UserInterface.Theme}/Theme.css?{_staticVariance}";
      }

      var rootStylesUrl = WebPath.GetPath(WebPathEntry.CpqStyles, WebPathType.Bin);
      if (ExpSettings.Site.CPQ.Stylesheets.AutoLoadAll)
      {
        // Lists the physical folder, sorts by full path so the order is the same on every request,
        // and keeps only the file name to append to the web URL.
        var files = DirectoryExt.SafeGetFiles(WebPath.GetPath(WebPathEntry.CpqStyles, WebPathType.Local), "*.css");
        foreach (var file in from x in files orderby x select x)
          yield return $"{rootStylesUrl}/{Path.GetFileName(file)}?{_staticVariance}";
      }

      if (!customOnly)
      {
        foreach (var resource in ExpSettings.Site.CPQ.Stylesheets)
        {
          // Support fully-qualified URLs
          if (resource.UrlType == UrlType.Absolute)
          {
            // Absolute URLs are passed through unchanged and get no variance suffix.
            yield return resource.Url;
          }
          // Relative URLs get prefixed with the set path
          else
          {
            // For example, a relative Url of "custom/site.css" yields "{CpqStyles
            // root}/custom/site.css?{variance}".
            yield return $"{WebPath.GetPath(WebPathEntry.CpqStyles, WebPathType.Bin)}/{resource.Url}?{_staticVariance}";
          }
        }
      }
    }

    /// <summary>
    /// Returns one JavaScript string for the page: window event hooks plus a jQuery ready handler
    /// that sets the EXP_ globals. Element ids are the surface ClientID plus a suffix, so a
    /// ClientID of "cfg1" gives EXP_BODY "cfg1_body" and EXP_TOOLBAR "cfg1_toolBar".
    /// </summary>
    public string GetAutoLoadInlineScript(SurfaceBase surface)
    {
      var userState = UserState.Get();
      // A user state without an engine graph counts as the root configuration; only then is the
      // unload handler attached below.
      var isRootConfig = userState.CompatEngineGraph == null || userState.CompatEngineGraph.IsRootConfig();
      var settings = ExpSettings.Site.UserInterface;

      // Literal JavaScript braces are doubled because string.Format treats single braces as
      // placeholders. Placeholder {12} is null when the configurator should not launch, and
      // string.Format writes a null argument as an empty string, so no ExpInit call is emitted.
      return string.Format(CultureInfo.InvariantCulture, "JSUI.Util.attachTo(window, 'beforeunload', function() {{ return ExpBeforeUnloadPage('{13}'); }});" + (isRootConfig ? "JSUI.Util.attachTo(window, 'unload', ExpUnloadPage);" : "") + "JSUI.Util.attachTo(window, 'resize', ExpWindowResize);$(function() {{EXP_ISEXPWINDOW=true;EXP_ROOT=\"{0}\";EXP_CONFIGDIR=\"{1}\";EXP_CONFIGURATOR=\"{2}\";EXP_BODY=\"{2}_body\";EXP_STATUSBAR=\"{2}_statusBar\";EXP_CATEGORYBAR=\"{2}_categoryBar\";EXP_TOOLBAR=\"{2}_toolBar\";EXP_QUICKACTIONBAR=\"{2}_quickActionBar\";EXP_GLOBALSUPPRESSNAVPROMPT={3};EXP_STYLEDIR=\"{4}/\";EXP_CSSDIR=\"{4}/{5}/\";EXP_CSSNAME=\"{5}\";EXP_CSSURL=\"{4}/{5}/{5}.css\";EXP_SIGNALR=\"{6}\";EXP_ACTIONPANELS={7};EXP_DIAGPANELS={8};EXP_STATICVARIANCE=\"{9}\";EXP_ISROOTCONFIG={10};EXP_SETTINGS={11};{12}}});",
        // 0
        WebPath.GetPath(WebPathEntry.Root, WebPathType.Bin),
        // 1
        WebPath.GetPath(WebPathEntry.ConfigDir, WebPathType.Bin),
        // 2
        surface.ClientID,
        // 3
        surface.SuppressResetPrompt ? "true" : "false",
        // 4
        WebPath.GetPath(WebPathEntry.Theme, WebPathType.Bin),
        // 5
        settings.Theme,
        // 6
        WebConfiguratorSettings.EnableSignalR ? WebPath.GetPath(WebPathEntry.Signalr, WebPathType.Bin) : string.Empty,
        // 7
        buildActionPanelsJson(),
        // 8
        buildDiagnosticsJson(),
        // 9
        _staticVariance,
        // 10
        isRootConfig ? "true" : "false",
        // 11
        buildExpSettingsJson(settings),
        // 12
        surface.ShouldLaunchWebConfigurator() ? "ExpInit();" : null,
        // 13
        surface.CustomResetPromptMessage
      );
    }

    /// <summary>
    /// Each enumeration appends the gathered cultures to userState.ClientFormattingCultures, so
    /// enumerating a second time adds them again. The loop then reads that stored list, not the
    /// local sequence, so cultures already stored in the user state also yield script URLs.
    /// </summary>
    public IEnumerable<string> GetInitScriptFiles()
    {
      var userState = UserState.Get();

      // With property cultures ["de-DE"] and a request culture of "fr-FR", the sequence is
      // "de-DE", "fr-FR", "en-US". The request lookup falls back to "en-US", and Distinct later
      // removes repeats.
      var formatCultures = MasterCacheUtil.PropertyFormattingCultures()
        .Select(c => c.Name)
        .Concat(ClientBrowser.GetRequestCulture("en-US").Name.ToEnumerable())
        .Concat("en-US".ToEnumerable());
      if (userState.GetInitSettingsFormattingCulture() != null)
        formatCultures = formatCultures.Concat(userState.GetInitSettingsFormattingCulture().Name.ToEnumerable());
      formatCultures = formatCultures.Distinct();
      userState.ClientFormattingCultures.AddRange(formatCultures);

      // A culture name such as "de-DE" becomes ".../cultures/culture.de-DE.min.js?" followed by
      // the static variance.
      foreach (var culture in userState.ClientFormattingCultures)
        yield return WebPath.GetPath(WebPathEntry.Scripts, "cultures/culture." + culture + ".min.js?", WebPathType.Bin) + _staticVariance;

      // The lists resource follows the language variance, as the strings resource does, while the
      // formats resource follows the static variance.
      yield return WebPath.GetPath(WebPathEntry.Configurator, "Lists.ashx?", WebPathType.Bin) + GlobalState.LanguageResourceVarianceParameter;
      yield return WebPath.GetPath(WebPathEntry.Configurator, "Formats.ashx?", WebPathType.Bin) + _staticVariance;

      var rootScriptUrl = WebPath.GetPath(WebPathEntry.CpqScripts, WebPathType.Bin);
      // Auto-loaded script files are yielded in sorted order ahead of the configured script list,
      // mirroring the stylesheet logic but with no customOnly option.
      if (ExpSettings.Site.CPQ.Scripts.AutoLoadAll)
      {
        var files = DirectoryExt.SafeGetFiles(WebPath.GetPath(WebPathEntry.CpqScripts, WebPathType.Local), "*.js");
        foreach (var file in from x in files orderby x select x)
          yield return $"{rootScriptUrl}/{Path.GetFileName(file)}?{_staticVariance}";
      }

      foreach (var resource in ExpSettings.Site.CPQ.Scripts)
      {
        // Support fully-qualified URLs
        if (resource.UrlType == UrlType.Absolute)
        {
          yield return resource.Url;
        }
        // Relative URLs get prefixed with the set path
        else
        {
          yield return $"{rootScriptUrl}/{resource.Url}?{_staticVariance}";
        }
      }
    }

    /// <summary>
    /// Builds the second inline script: licence, version, access-driven UI flags, formatting
    /// culture and per-dialog placement. The three auto-display and auto-focus flags are forced to
    /// "false" when the user cannot edit, whatever the settings say.
    /// </summary>
    public string GetInitInlineScript()
    {
      var settings = ExpSettings.Site.UserInterface;
      var userState = UserState.Get();
      var userAccess = userState.UserAccess;

      // The keep-alive interval is converted from seconds to milliseconds for the root
      // configuration only, so 300 becomes 300000; any other configuration gets 0. isTrial is true
      // only when the access level is ReadOnly, and isBeta is always "false". Placeholders {12} to
      // {19} are joined with no separator because each builder's output already ends in ';'.
      return string.Format(CultureInfo.InvariantCulture, "EXP_ISLICENSED={0};EXP_VERSION=\"{1}\";EXP_FORMATTEDVERSION=\"{2}\";JSUI.Configurator.isBeta={3};JSUI.Configurator.isTrial={4};JSUI.Configurator.allowCategoryBarFilter={5};JSUI.ConfiguratorUI.keepAliveInterval={6};EXP_AUTODISPLAYPOPUPS={7};EXP_AUTODISPLAYLISTS={8};EXP_AUTOFOCUS={9};EXP_HIDEGHOSTED={10};EXP_FORMATCULTURE=\"{11}\";{12}{13}{14}{15}{16}{17}{18}{19}",
        // 0
        userState.License.IsLicensed ? "true" : "false",
        // 1
        settings.StatusBar.ShowVersion ? "9.4.0" : string.Empty,
        // 2
        "9.4.0",
        // 3
        "false",
        // 4
        userAccess.Level == AccessLevel.ReadOnly ? "true" : "false",
        // 5
        settings.CategoryBar.AllowFilter ? "true" : "false",
        // 6
        (userState.CompatEngineGraph == null || userState.CompatEngineGraph.IsRootConfig()) ? ExpSettings.Site.KeepAliveInterval * 1000 : 0,
        // 7
        userAccess.CanEdit() ? ((settings.CategoryBar.ClickBehavior == CategoryBarClickBehavior.DisplayNextLevel) ? "true" : "false") : "false",
        // 8
        userAccess.CanEdit() ? (settings.AutoDisplayLists ? "true" : "false") : "false",
        // 9
        userAccess.CanEdit() ? (settings.AutoFocus ? "true" : "false") : "false",
        // 10
        (EmptyPopupCategoryDisplayMode.Hide == settings.EmptyPopupCategoryDisplayMode) ? "true" : "false",
        // 11
        userState.FormattingCulture.Name,
        // 12
        buildDialogVariables(settings.Dialogs, settings.Dialogs.QuickViewDialog, "EXP_MODE_QUICKVIEW", "EXP_POS_QUICKVIEW"),
        // 13
        buildDialogVariables(settings.Dialogs, settings.Dialogs.OptionPickerDialog, "EXP_MODE_OPTPICKER", "EXP_POS_OPTPICKER"),
        // 14
        buildDialogVariables(settings.Dialogs, settings.Dialogs.ListPickerDialog, "EXP_MODE_LISTPICKER", "EXP_POS_LISTPICKER"),
        // 15
        buildDialogVariables(settings.Dialogs, settings.Dialogs.MessageDialog, "EXP_MODE_MESSAGE", "EXP_POS_MESSAGE"),
        // 16
        buildDialogVariables(settings.Dialogs, settings.Dialogs.ComparisonDialog, "EXP_MODE_COMPARE", "EXP_POS_COMPARE"),
        // 17
        buildDialogVariables(settings.Dialogs, settings.Dialogs.UploaderDialog, "EXP_MODE_WEBUPLOADER", "EXP_POS_WEBUPL"),
        // 18
        buildDialogVariables(settings.Dialogs, settings.Dialogs.ConfigHierarchyDialog, "EXP_MODE_CONFIGHIERARCHY", "EXP_POS_CFGHIER"),
        // 19
        buildPopoutCategoriesVariables(settings.PopoutCategories)
      );
    }

    /// <summary>
    /// Static, so it reads the variance itself. It adds the theme sheet, the auto-loaded CPQ sheets
    /// and the configured sheets through JSUI.Util.addCss, in the same order and from the same
    /// sources GetAutoLoadCssFiles uses, but with no jQuery UI sheet. It also declares a global
    /// cssPath. The result is a LiteralControl ready to add to a page's control tree.
    /// </summary>
    public static LiteralControl GetInjectableUIStyleScript()
    {
      var staticVariance = GlobalState.StaticResourceVarianceParameter;
      var sb = new System.Text.StringBuilder();

      sb.Append("<script type=\"text/javascript\">");
      sb.AppendFormat("JSUI.Util.addCss('{0}/{1}/Theme.css?{2}');var cssPath = '{0}/{1}/';", WebPath.GetPath(WebPathEntry.Theme, WebPathType.Bin), ExpSettings.Site.UserInterface.Theme, staticVariance);

      var rootStylesUrl = WebPath.GetPath(WebPathEntry.CpqStyles, WebPathType.Bin);
      if (ExpSettings.Site.CPQ.Stylesheets.AutoLoadAll)
      {
        var files = DirectoryExt.SafeGetFiles(WebPath.GetPath(WebPathEntry.CpqStyles, WebPathType.Local), "*.css");
        foreach (var file in from x in files orderby x select x)
          sb.AppendFormat("JSUI.Util.addCss('{0}/{1}?{2}');", rootStylesUrl, Path.GetFileName(file), staticVariance);
      }

      foreach (var resource in ExpSettings.Site.CPQ.Stylesheets)
      {
        // Support fully-qualified URLs
        if (resource.UrlType == UrlType.Absolute)
        {
          sb.AppendFormat("JSUI.Util.addCss('{0}');", resource.Url);
        }
        // Relative URLs get prefixed with the set path
        else
        {
          sb.AppendFormat("JSUI.Util.addCss('{0}/{1}?{2}');", rootStylesUrl, resource.Url, staticVariance);
        }
      }

      sb.Append("</script>");
      return new LiteralControl(sb.ToString());
    }

    /// <summary>
    /// Merges the per-dialog settings with the dialog defaults into a mode and a placement. Because
    /// a mode other than Overlay is logged and replaced, the output is always two assignments, e.g.
    /// EXP_MODE_QUICKVIEW="Overlay";EXP_POS_QUICKVIEW="&lt;placement&gt;";.
    /// </summary>
    private static string buildDialogVariables(SiteSettings.UserInterfaceSettings.DialogsSettings defaultSettings, SiteSettings.UserInterfaceSettings.DialogSettingsBase dialogSettings, string modeVariable, string dialogVariable)
    {
      // Local function to build the variable assignment
      void fnS(System.Text.StringBuilder sb, string variable, string value)
      {
        sb.Append(variable);
        sb.Append("=\"");
        sb.Append(value);
        sb.Append("\";");
      }

      var mode = defaultSettings.CalcDisplayMode(dialogSettings);
      var placement = defaultSettings.CalcPlacement(dialogSettings);
      var sb = new System.Text.StringBuilder();

      if (DialogDisplayMode.Overlay != mode)
      {
        Log.Write($"Unsupported or obsolete display mode setting: {mode}.  Falling back to Overlay.");
        mode = DialogDisplayMode.Overlay;
      }

      fnS(sb, modeVariable, mode.ToString());
      // After the fallback above the mode is always Overlay, so the placement variable is written
      // every time.
      if (DialogDisplayMode.Overlay == mode)
        fnS(sb, dialogVariable, placement);

      return sb.ToString();
    }

    /// <summary>
    /// Empty titles count as missing: the modal and non-modal titles each fall back to the shared
    /// title. When both are empty, no assignment is written and the client keeps its own value.
    /// </summary>
    private static string buildPopoutCategoriesVariables(SiteSettings.UserInterfaceSettings.PopoutCategoriesSettings settings)
    {
      // Local function to handle returning null if the string is empty
      string fnEmptyIsNull(string x)
      {
        if (!string.IsNullOrEmpty(x))
          return x;
        return null;
      }

      // Local function to build the string variable assignment
      void fnS(System.Text.StringBuilder sb, string variable, string value)
      {
        sb.Append(variable);
        sb.Append("=\"");
        sb.Append(value);
        sb.Append("\";");
      }

      // Local function to build the int variable assignment
      void fnN(System.Text.StringBuilder sb, string variable, int value)
      {
        sb.Append(variable);
        sb.Append("=");
        sb.Append(value.ToString());
        sb.Append(";");
      }

      // Local function to build the literal variable assignment
      void fnL(System.Text.StringBuilder sb, string variable, string value)
      {
        sb.Append(variable);
        sb.Append("=");
        sb.Append(value);
        sb.Append(";");
      }

      var colTitle = fnEmptyIsNull(settings.Title);
      var sb = new System.Text.StringBuilder();

      var modalTitle = fnEmptyIsNull(settings.Modal.Title) ?? colTitle;
      if (null != modalTitle)
        fnS(sb, "JSUI.PopOutManager.modalTitle", modalTitle);

      var nonModalTitle = fnEmptyIsNull(settings.NonModal.Title) ?? colTitle;
      if (null != nonModalTitle)
        fnS(sb, "JSUI.PopOutManager.nonModalTitle", nonModalTitle);

      // An enum value X becomes JSUI.PopOutManager.nonModalMode=JSUI.PopOutPositioningMode.X;
      // which refers to the client-side enum member of the same name.
      fnL(sb, "JSUI.PopOutManager.nonModalMode", "JSUI.PopOutPositioningMode." + settings.NonModal.Mode.ToString());

      // Width and height are only written when they differ from 75, so a setting of 75 leaves the
      // client value untouched.
      if (75 != settings.NonModal.Width)
        fnN(sb, "JSUI.PopOutManager.nonModalWidth", settings.NonModal.Width);

      if (75 != settings.NonModal.Height)
        fnN(sb, "JSUI.PopOutManager.nonModalHeight", settings.NonModal.Height);

      return sb.ToString();
    }

    /// <summary>
    /// Writes a JavaScript object literal by hand around serialized sub-objects. Its keys are
    /// unquoted, so it is valid as script source for EXP_SETTINGS but not as strict JSON. Only the
    /// serialized parts use camelCase names, and each property after the first begins with a comma.
    /// </summary>
    private static string buildExpSettingsJson(SiteSettings.UserInterfaceSettings settings)
    {
      using (var writer = new StringWriter())
      {
        var serializer = JsonSerializer.Create(new JsonSerializerSettings {
          ContractResolver = new CamelCasePropertyNamesContractResolver()
        });

        writer.Write("{");
        writer.Write("site:{");
        writer.Write("userInterface:{");

        writer.Write("categoryBar:");
        serializer.Serialize(writer, settings.CategoryBar);

        // The status-bar flag is taken from the pop-out category settings, not from a status bar
        // section.
        writer.Write(",showStatusBar:" + (settings.PopoutCategories.ShowStatusBar ? "true" : "false"));
        writer.Write(",postbackStatusDelay:" + settings.ToolBar.PostbackStatusDelay.ToString());

        writer.Write(",pinRegions:");
        serializer.Serialize(writer, settings.PinRegions);

        writer.Write(",transition:");
        serializer.Serialize(writer, settings.Transition);

        writer.Write(",theme:\"" + settings.Theme + "\"");

        writer.Write("}"); //userInterface
        writer.Write("}"); //site        
        writer.Write("}"); //exp

        return writer.ToString();
      }
    }

    /// <summary>
    /// Returns "{}" when no panel is to be shown. Otherwise it writes the initial state and
    /// location and then the enabled panels in SeqNo order; a panel whose ClientSettings is null is
    /// left out of the array. The default serializer keeps property names as declared, unlike the
    /// camelCase names in buildExpSettingsJson.
    /// </summary>
    private static string buildActionPanelsJson()
    {
      var settings = ExpSettings.Site.UserInterface.ActionPanels;

      if (!settings.HasPanelsToDisplay())
        return "{}";

      var panels = settings.EnumPanels().Where(p => p.Enabled).OrderBy(p => p.SeqNo).ToArray();

      var stringWriter = new StringWriter();
      var writer = new JsonTextWriter(stringWriter);
      writer.WriteStartObject();

      writer.WritePropertyName("displayState");
      writer.WriteValue(settings.InitialState.ToStringValue());
      writer.WritePropertyName("location");
      writer.WriteValue(settings.InitialLocation.ToStringValue());

      writer.WritePropertyName("actionPanels");
      writer.WriteStartArray();
      foreach (var panel in panels)
      {
        if (panel.ClientSettings != null)
        {
          var serializer = new JsonSerializer();
          serializer.Serialize(writer, panel.ClientSettings);
        }        
      }
      writer.WriteEndArray();
      writer.WriteEndObject();

      return stringWriter.ToString();
    }

    /// <summary>
    /// WriteRawValue inserts text without quotes, so displayState becomes a reference to a
    /// JSUI.Dialogs.DialogState member and each id is the bare ClientPanelName. The result is
    /// script source evaluated by the browser, not parseable JSON.
    /// </summary>
    private static string buildDiagnosticsJson()
    {
      var settings = ExpSettings.Diagnostics.Web.Panels;

      if (!settings.HasPanelsToDisplay())
        return "{}";

      var panels = settings.EnumPanels().Where(p => p.Enabled).OrderBy(p => p.SeqNo).ToArray();

      var stringWriter = new StringWriter();
      var writer = new JsonTextWriter(stringWriter);

      writer.WriteStartObject();

      writer.WritePropertyName("displayState");
      writer.WriteRawValue("JSUI.Dialogs.DialogState." + settings.InitialState.ToStringValue());
      writer.WritePropertyName("autoRefresh");
      writer.WriteRawValue(settings.AutoRefresh ? "true" : "false");

      writer.WritePropertyName("panels");
      writer.WriteStartArray();
      foreach (var panel in panels)
      {
        writer.WriteStartObject();

        writer.WritePropertyName("id");
        writer.WriteRawValue(panel.ClientPanelName);

        var clientSettings = panel.ClientSettings;
        // Every panel object gets an id, but the settings property is added only when
        // ClientSettings is not null.
        if (clientSettings != null)
        {
          writer.WritePropertyName("settings");
          var serializer = new JsonSerializer();
          serializer.Serialize(writer, clientSettings);
        }

        writer.WriteEndObject();
      }
      writer.WriteEndArray();

      writer.WriteEndObject();

      return stringWriter.ToString();
    }
  }
}
