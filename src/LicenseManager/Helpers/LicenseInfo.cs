/*
 * Data of a donation licence as the licence server (lmfwc REST API v2) sends it. The member
 * names are the JSON names, so the licence saved by the About window round-trips unchanged.
 * Properties, not fields: the Manage window binds its grid to ActivationData.
 */
namespace LicenseManagerForRvt.Helpers;

/// <summary>
/// One licence: the "data" object of an activate answer.
/// </summary>
public class LicenseInfo
{
    public int id { get; set; }
    public int? orderId { get; set; }
    public int? productId { get; set; }
    public int? userId { get; set; }
    public string licenseKey { get; set; }
    public string expiresAt { get; set; }

    /// <summary>
    /// Days the licence runs from createdAt; null or 0 means no end.
    /// </summary>
    public int? validFor { get; set; }

    public string createdAt { get; set; }
    public string updatedAt { get; set; }

    /// <summary>
    /// The activation of this PC (data.activationData of the activate answer).
    /// </summary>
    public ActivationData activationData { get; set; }
}

/// <summary>
/// One activation of a licence on one machine.
/// </summary>
public class ActivationData
{
    public int id { get; set; }
    public string token { get; set; }
    public int license_id { get; set; }

    /// <summary>
    /// The machine name sent when activating.
    /// </summary>
    public string label { get; set; }

    public int source { get; set; }
    public string ip_address { get; set; }
    public string user_agent { get; set; }
    public string meta_data { get; set; }
    public string created_at { get; set; }
    public string updated_at { get; set; }

    /// <summary>
    /// Null while the activation is in use.
    /// </summary>
    public string deactivated_at { get; set; }
}

/// <summary>
/// The counters of a validate answer.
/// </summary>
public class ValidateLicenseInfo
{
    public int? TimesActivated { get; set; }
    public int? TimesActivatedMax { get; set; }
}
