// Client proxies of the program's web services on live.quarevan.com, in the form wsdl.exe writes them.
namespace Quarevan.Live.Services.User
{
	/// <summary>
	/// Each call goes to the Url set in the constructor as a SOAP document request whose action is
	/// the method attribute's URI.
	/// </summary>
	[System.Web.Services.WebServiceBindingAttribute(Name="UserSoap", Namespace="http://tempuri.org/")]
	public class User : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		public User()
		{
			this.Url = "http://live.quarevan.com/Services/User.asmx";
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Authenticate")]
		public User1 Authenticate(string email, string password)
		{
			object[] results = this.Invoke("Authenticate", new object[] {email, password});
			// The result element is deserialized as User1; a null here is what Login treats as a
			// failed login.
			return ((User1)(results[0]));
		}
	}

	/// <summary>
	/// Called User1 in C# so it does not clash with the proxy class, but it maps to the XML type
	/// named User.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(TypeName="User", Namespace="http://tempuri.org/")]
	public class User1
	{
		public string Guid;
		public string UserName;
	}
}

namespace Quarevan.Live.Services.PublishingPoint
{
	[System.Web.Services.WebServiceBindingAttribute(Name="PublishingPointSoap", Namespace="http://tempuri.org/")]
	public class PublishingPoint : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		public PublishingPoint()
		{
			this.Url = "http://live.quarevan.com/Services/PublishingPoint.asmx";
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Restart")]
		public void Restart(string guid)
		{
			this.Invoke("Restart", new object[] {guid});
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Delete")]
		public void Delete(string guid)
		{
			this.Invoke("Delete", new object[] {guid});
		}
	}
}

namespace Quarevan.Live.Services.PubStats
{
	[System.Web.Services.WebServiceBindingAttribute(Name="PubStatsSoap", Namespace="http://tempuri.org/")]
	public class PubStats : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		public PubStats()
		{
			this.Url = "http://live.quarevan.com/Services/PubStats.asmx";
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCurrentUsers")]
		public int GetCurrentUsers(string guid)
		{
			object[] results = this.Invoke("GetCurrentUsers", new object[] {guid});
			// The cast unboxes the deserialized int, so the caller gets a number or an exception,
			// never null.
			return ((int)(results[0]));
		}

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPeakUsers")]
		public int GetPeakUsers(string guid)
		{
			object[] results = this.Invoke("GetPeakUsers", new object[] {guid});
			return ((int)(results[0]));
		}
	}
}
