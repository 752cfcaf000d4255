// Stand-in for the maker's backend-services SDK: an A/B test a configuration requires, checked by an ABTestRequirementValidator.
namespace Alsanor.CoreServices.Unity3D.Alsanor.Services.ConfigService.ABTesting;

public class ABTestRequirement
{
	public string test;
	public string group;
}
