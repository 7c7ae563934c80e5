/*
 * Lab-stage implementation of the configuration settings contract, where each property returns a
 * fixed address string through an expression-bodied getter.
 */
namespace QuariDor.Utils.ConfigurationSettings
{
	public class DebugConfigurationSettings : IConfigurationSettings
	{	
		//This is the lab(dev) stage
		public string BillingServiceUrl => "https://billing-lab.example/lab";
		public string LicensingServiceUrl => "https://licensing-lab.example/lab";
		public string PeVolitilityServiceUrl => "https://volatility-service.example/api";
		public string QuariDorWebsiteUrl => "https://www.product-site.example/";
	}
}
