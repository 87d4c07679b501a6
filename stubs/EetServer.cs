// Stand-in for the EET service (SOAP, schema v3), which can't be reached from here: checks each Trzba
// as the service does and answers an Odpoved. Start: dotnet run stubs/EetServer.cs [prefix]
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

XNamespace eet = "http://fs.mfcr.cz/eet/schema/v3", soap = "http://schemas.xmlsoap.org/soap/envelope/";
var posluchac = new HttpListener();
posluchac.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:18080/eet/");
posluchac.Start();
Console.WriteLine("listening");
while (true)
{
    var kontext = posluchac.GetContext();
    var trzba = XDocument.Load(kontext.Request.InputStream).Descendants(eet + "Trzba").Single();
    var hlavicka = trzba.Element(eet + "Hlavicka")!;
    var kody = trzba.Element(eet + "KontrolniKody")!;
    string bkp = kody.Element(eet + "bkp")!.Value;
    byte[] pkp = Convert.FromBase64String(kody.Element(eet + "pkp")!.Value);
    XElement Chyba(int kod, string text) => new XElement(eet + "Chyba", new XAttribute("kod", kod), text);
    // Only dic_popl is tested for code 3 here, while the EET service validates the whole message
    // against its XML schema.
    XElement vysledek = !Regex.IsMatch((string?)trzba.Element(eet + "Data")!.Attribute("dic_popl") ?? "", "^CZ[0-9]{8,10}$")
        ? Chyba(3, "XML zprava nevyhovela kontrole XML schematu")
        : bkp.Replace("-", "").ToUpper() != Convert.ToHexString(SHA1.HashData(pkp))
        ? Chyba(5, "Neplatny kontrolni bezpecnostni kod poplatnika (BKP)")
        : (bool?)hlavicka.Attribute("overeni") == true
        ? Chyba(0, "Datovou zpravu evidovano v overovacim modu")
        : new XElement(eet + "Potvrzeni", new XAttribute("fik", Guid.NewGuid() + "-ff"));
    var odpoved = new XElement(soap + "Envelope", new XElement(soap + "Body", new XElement(eet + "Odpoved",
        new XElement(eet + "Hlavicka", hlavicka.Attribute("uuid_zpravy"), new XAttribute("bkp", bkp)), vysledek)));
    kontext.Response.OutputStream.Write(Encoding.UTF8.GetBytes(odpoved.ToString()));
    kontext.Response.Close();
}
