/*
 * Declares a predicate delegate that reports whether an ABTestRequirement is satisfied.
 */
namespace Alsanor.CoreServices.Unity3D.Alsanor.Services.ConfigService.ABTesting;

public delegate bool ABTestRequirementValidator(ABTestRequirement r);
