/*
 * Read-only contract exposing four address strings for services and the website.
 */
namespace QuariDor.Utils.ConfigurationSettings
{
	public interface IConfigurationSettings
	{
		string BillingServiceUrl { get; }
		string LicensingServiceUrl { get; }
		string PeVolitilityServiceUrl { get; }
		string QuariDorWebsiteUrl { get; }
	}
}
