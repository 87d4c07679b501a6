/*
 * Exercises EETtrzba only through IAXEET, with a sale built from the test certificate's serial
 * number. Chyba is expected to start with the numeric code and a space, -1 for local failures; PKP
 * is checked with the certificate's public key, and FIK by the -ff suffix that stubs/EetServer.cs
 * gives.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Xunit;

namespace AXEET.Tests
{
    /// <summary>
    /// EETtrzba jako IAXEET, jak ji volá pokladna.
    /// </summary>
    public class EETtrzbaTests
    {
        private static readonly X509Certificate2 Certifikat = new X509Certificate2("../../../test.p12", "eet");

        private static IAXEET Trzba(string serioveCislo = null)
        {
            IAXEET trzba = new EETtrzba();
            trzba.Certifikat = serioveCislo ?? Certifikat.SerialNumber;
            trzba.DicPoplatnika = "CZ00000019";
            trzba.ProvozovnaID = "11";
            trzba.PokladnaID = "P2";
            trzba.PoradoveCislo = "3";
            // Utc kind keeps the signed text independent of the machine's time zone, so the
            // expected string can end in +00:00.
            trzba.DatumTrzby = new DateTime(2016, 8, 5, 0, 30, 12, DateTimeKind.Utc);
            trzba.CelkemTrzba = 34113.5m;
            return trzba;
        }

        [Fact]
        public void PodepisDaPkpOverenyCertifikatem()
        {
            IAXEET trzba = Trzba();
            Assert.True(trzba.Podepis(), trzba.Chyba);
            Assert.Matches("^([0-9A-F]{8}-){4}[0-9A-F]{8}$", trzba.BKP);
            byte[] text = Encoding.UTF8.GetBytes("CZ00000019|11|P2|3|2016-08-05T00:30:12+00:00|34113.50");
            Assert.True(Certifikat.GetRSAPublicKey().VerifyData(text, Convert.FromBase64String(trzba.PKP),
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void NeznamyCertifikatDaChybu()
        {
            IAXEET trzba = Trzba("0123");
            Assert.False(trzba.Podepis());
            // Concatenating null strings gives "", so this passes whether the codes are null or
            // empty.
            Assert.Equal("", trzba.BKP + trzba.PKP);
            Assert.NotEmpty(trzba.Chyba);
            Assert.False(trzba.Odesli());
            // Sending fails too, reported with the local code -1.
            Assert.StartsWith("-1 ", trzba.Chyba);
        }

        [Fact]
        public void OdesliDostaneFik()
        {
            IAXEET trzba = Trzba();
            Assert.True(trzba.Odesli(), trzba.Chyba);
            Assert.EndsWith("-ff", trzba.FIK);
        }

        /// <summary>
        /// Verification mode with a valid DIC expects code 0; an empty DIC fails the stub's
        /// ^CZ[0-9]{8,10}$ test and expects code 3.
        /// </summary>
        [Theory]
        [InlineData(true, "CZ00000019", "0 ")]
        [InlineData(false, "", "3 ")]
        public void OdmitnutaTrzbaDaKod(bool testovaciRezim, string dic, string kod)
        {
            IAXEET trzba = Trzba();
            trzba.TestovaciRezim = testovaciRezim;
            trzba.DicPoplatnika = dic;
            Assert.False(trzba.Odesli());
            Assert.StartsWith(kod, trzba.Chyba);
        }
    }
}
