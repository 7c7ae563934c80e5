namespace QuariDor.Utils.ConfigurationSettings
{
	public class ProdConfigurationSettings : IConfigurationSettings
	{
		public string BillingServiceUrl => "https://billing-prod.example/prod";
		public string LicensingServiceUrl => "https://licensing-prod.example/prod";
		public string PeVolitilityServiceUrl => "https://volatility-service.example/api";
		public string QuariDorWebsiteUrl => "https://www.product-site.example/";
	}
}
