/*
 * A mediation settings dictionary that stores the given vendor under the key "adVendor".
 */
using System.Collections.Generic;

public class MoPubMediationSetting : Dictionary<string, object>
{
    public MoPubMediationSetting(string adVendor)
    {
        Add("adVendor", adVendor);
    }
}
