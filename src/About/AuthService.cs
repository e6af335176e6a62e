/*
 * Copies the Revit user and session details into static properties and answers whether a license
 * is present. It checks the local license first and the donate file only if that fails.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using LanvoRo.LemonSqueezy;
using LicenseManagerForRvt.Helpers;

namespace LanvoRo.Auth;

public class AuthService
{
    public static string DocPath { get; private set; } = string.Empty;
    public static string RvtVersion { get; private set; }= string.Empty;
    public static string UserName { get; private set; }= string.Empty;
    public static string LoginUserId { get; private set; }= string.Empty;

    /// <summary>
    /// Each new instance overwrites the shared static values, and DocPath holds a placeholder text
    /// when no document is active.
    /// </summary>
    public AuthService(UIApplication uiapp)
    {
        var app = uiapp.Application;
        LoginUserId = app.LoginUserId;
        UserName = app.Username;
        RvtVersion = app.VersionNumber;
        if (uiapp.ActiveUIDocument?.Document != null) DocPath = uiapp.ActiveUIDocument.Document.PathName;
        else DocPath = "No Document Open";
    }

    public bool CheckLicenseAndLogin()
    {
        return CheckLocalLicense.CheckLicenseAndLogin()
            || ReadLicHelper.ReadLanvoRoLic(AppConfig.Instance.Paths.DonateFilePath, out _).Item1;
    }
}
