/*
 * Supplies production service addresses. Billing, licensing and volatility each reread an
 * environment variable on every access and fall back to a built-in address when it is unset, while
 * the website address is fixed.
 */
namespace QuariDor.Utils.ConfigurationSettings
{
	public class ProdConfigurationSettings : IConfigurationSettings
	{
		public string BillingServiceUrl => System.Environment.GetEnvironmentVariable("QUARIDOR_BILLING_URL") ?? "https://billing-prod.example/prod";
		public string LicensingServiceUrl => System.Environment.GetEnvironmentVariable("QUARIDOR_LICENSING_URL") ?? "https://licensing-prod.example/prod";
		public string PeVolitilityServiceUrl => System.Environment.GetEnvironmentVariable("QUARIDOR_PEVOLITILITY_URL") ?? "https://volatility-service.example/api";
		public string QuariDorWebsiteUrl => "https://www.product-site.example/";
	}
}
