/*
 * Signs one sale and can submit it to the EET v3 SOAP service, with input and results held in
 * public fields. Both public methods go through Proved, which runs Podepis before any sending, so
 * a send never uses codes from an older signing. Odesli wraps the fields and both codes in a SOAP
 * envelope, posts it and reads FIK or an error code and text from the reply.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;

namespace Klasik.EET
{
    /// <summary>
    /// Klient EET v3: podepíše tržbu (BKP, PKP) a odešle ji do EET (FIK).
    /// </summary>
    public class EET
    {
        private static readonly XNamespace Eet = "http://fs.mfcr.cz/eet/schema/v3";

        public string PoradCis, DicPopl, IdProvoz, IdPokl, SerioveCisloCertifikatu;
        public DateTime DatTrzby;
        public decimal CelkTrzba, ZaklDan1, Dan1, ZaklDan2, Dan2, ZaklDan3, Dan3, ZaklNepodlDph;
        public bool PrvniZaslani, TestovaciRezim, Playground;
        /// <summary>
        /// CekatSekund is the HTTP timeout; HttpClient rejects zero or less, which ends as -1.
        /// ChybaKod is -1 for local failures, otherwise the reply's kod.
        /// </summary>
        public int CekatSekund, ChybaKod;
        public string BKP, PKP, FIK, ChybaText;

        public EET(string serioveCisloCertifikatu)
        {
            SerioveCisloCertifikatu = serioveCisloCertifikatu;
        }

        public bool PodepisPlatbu()
        {
            return Proved(false);
        }

        public bool OdesliPlatbu()
        {
            return Proved(true);
        }

        /// <summary>
        /// Podepíše, případně odešle; chyba bez odpovědi EET má kód -1.
        /// </summary>
        private bool Proved(bool odeslat)
        {
            try
            {
                Podepis();
                // Without sending, success means signing worked; any exception from the store,
                // signing, HTTP or XML lands in the catch, and output fields keep their earlier
                // values.
                return !odeslat || Odesli();
            }
            catch (Exception ex)
            {
                ChybaKod = -1;
                ChybaText = ex.Message;
                return false;
            }
        }

        private void Podepis()
        {
            X509Store uloziste = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            uloziste.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection nalezene = uloziste.Certificates.Find(
                X509FindType.FindBySerialNumber, SerioveCisloCertifikatu ?? "", false);
            if (nalezene.Count == 0)
            {
                throw new InvalidOperationException("Certifikát nenalezen: " + SerioveCisloCertifikatu);
            }

            // Order is DIC, provozovna, pokladna, poradove cislo, date, total, e.g.
            // CZ00000019|11|P2|3|<Datum>|34113.50; the same string must be rebuilt to verify PKP.
            string text = string.Join("|", DicPopl, IdProvoz, IdPokl, PoradCis, Datum(DatTrzby), Castka(CelkTrzba));
            byte[] podpis = nalezene[0].GetRSAPrivateKey().SignData(
                Encoding.UTF8.GetBytes(text), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // SHA-1 gives 20 bytes, i.e. 40 uppercase hex digits once BitConverter's dashes are
            // removed, which the next statement splits into five groups of eight.
            string hex = BitConverter.ToString(SHA1.Create().ComputeHash(podpis)).Replace("-", "");
            PKP = Convert.ToBase64String(podpis);
            BKP = string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8)));
        }

        private bool Odesli()
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            XElement obalka = new XElement(soap + "Envelope", new XElement(soap + "Body", new XElement(Eet + "Trzba",
                new XElement(Eet + "Hlavicka", Atributy("uuid_zpravy", Guid.NewGuid(),
                    "dat_odesl", Datum(DateTime.Now), "prvni_zaslani", PrvniZaslani, "overeni", TestovaciRezim)),
                new XElement(Eet + "Data", Atributy("dic_popl", DicPopl, "id_provoz", IdProvoz, "id_pokl", IdPokl,
                    "porad_cis", PoradCis, "dat_trzby", Datum(DatTrzby), "celk_trzba", Castka(CelkTrzba),
                    "zakl_nepodl_dph", Castka(ZaklNepodlDph), "zakl_dan1", Castka(ZaklDan1), "dan1", Castka(Dan1),
                    "zakl_dan2", Castka(ZaklDan2), "dan2", Castka(Dan2), "zakl_dan3", Castka(ZaklDan3),
                    "dan3", Castka(Dan3), "rezim", 0)),
                new XElement(Eet + "KontrolniKody",
                    new XElement(Eet + "pkp", Atributy("digest", "SHA256", "cipher", "RSA2048", "encoding", "base64"), PKP),
                    new XElement(Eet + "bkp", Atributy("digest", "SHA1", "encoding", "base16"), BKP)))));

            string adresa = Environment.GetEnvironmentVariable("EET_URL")
                ?? "https://" + (Playground ? "pg" : "prod") + ".eet.cz/eet/services/EETServiceSOAP/v3";
            HttpClient klient = new HttpClient { Timeout = TimeSpan.FromSeconds(CekatSekund) };
            // The body is parsed whatever the HTTP status; a body that is not XML throws and ends
            // as -1.
            XDocument odpoved = XDocument.Parse(klient.PostAsync(adresa, new StringContent(obalka.ToString(),
                Encoding.UTF8, "text/xml")).GetAwaiter().GetResult().Content.ReadAsStringAsync().Result);

            XElement potvrzeni = odpoved.Descendants(Eet + "Potvrzeni").FirstOrDefault();
            if (potvrzeni != null)
            {
                FIK = (string)potvrzeni.Attribute("fik");
                return true;
            }

            // First throws when the reply has neither Potvrzeni nor Chyba, and the int cast throws
            // when kod is missing, both ending as -1; kod 0 still returns false.
            XElement chyba = odpoved.Descendants(Eet + "Chyba").First();
            ChybaKod = (int)chyba.Attribute("kod");
            ChybaText = chyba.Value;
            return false;
        }

        /// <summary>
        /// Atributy z dvojic název, hodnota.
        /// </summary>
        private static XAttribute[] Atributy(params object[] dvojice)
        {
            // Length / 2 drops an unpaired last item, a null value becomes an empty attribute, a
            // non-string name throws, and booleans are written as true or false.
            return Enumerable.Range(0, dvojice.Length / 2)
                .Select(i => new XAttribute((string)dvojice[2 * i], dvojice[2 * i + 1] ?? "")).ToArray();
        }

        private static string Datum(DateTime datum)
        {
            // Utc kind gives +00:00, while Local or Unspecified take the machine's offset, so
            // 00:30:12 Utc ends in T00:30:12+00:00.
            return new DateTimeOffset(datum).ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        }

        private static string Castka(decimal castka)
        {
            // Invariant culture keeps the dot; 34113.5 gives 34113.50.
            return castka.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
