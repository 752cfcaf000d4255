/*
 * Decides whether an X509 certificate passes validation.
 */
using System.Security.Cryptography.X509Certificates;

namespace Alsanor.Services.Core.Network.SSL
{
	public interface ISbsCertificateValidator
	{
		bool IsCertificateValid(X509Certificate certificate);
	}
}
