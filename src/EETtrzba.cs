/*
 * Exposes one sale to COM clients as a set of settable properties and hands it to the Klasik.EET
 * library for signing or sending. Callers fill in the amounts, identifiers and mode flags, then
 * call Podepis or Odesli. Each call builds its own EET object and copies every input into it
 * through NaplnPropertyEET. It then writes the outcome back into BKP and PKP, or into FIK,
 * together with Chyba, where it stays until the next call overwrites it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Klasik.EET;

namespace AXEET
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients see the members
    /// declared in IAXEET rather than every public member of this class.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("43D9EABC-33A2-4A7E-A2D1-BDF640C9BFA3")]
    public class EETtrzba : IAXEET
    {
        public string PoradoveCislo { get; set; }
        public DateTime DatumTrzby { get; set; }
        public decimal CelkemTrzba { get; set; }
        public decimal ZakladZakladni { get; set; }
        public decimal ZakladSnizena { get; set; }
        public decimal ZakladDruhaSnizena { get; set; }
        public decimal DanZakladni { get; set; }
        public decimal DanSnizena { get; set; }
        public decimal DanDruhaSnizena { get; set; }
        public decimal BezDane { get; set; }
        public string ProvozovnaID { get; set; }
        public string PokladnaID { get; set; }
        public string DicPoplatnika { get; set; }
        public string Certifikat { get; set; }
        public bool TestovaciRezim { get; set; }
        public bool Playground { get; set; }
        /// <summary>
        /// Defaults to true and is copied unchanged into the library object on every call.
        /// </summary>
        public bool PrvniZaslani { get; set; } = true;
        public string FIK { get; set; }
        public string BKP { get; set; }
        public string PKP { get; set; }
        public string Chyba { get; set; }
        /// <summary>
        /// Default of 3, passed through unchanged to the library on every call.
        /// </summary>
        public int CekatSekund { get; set; } = 3;

        public string DejUctenku(string zaklad, string dan)
        {
            // Ignores both arguments and returns a newly generated GUID string on each call.
            return Guid.NewGuid().ToString();
        }

        public string DejUctenku1(string zaklad, string dan)
        {
            // Same as DejUctenku with Certifikat appended; a null Certifikat adds nothing, because
            // string concatenation treats null as empty.
            return Guid.NewGuid().ToString() + this.Certifikat;
        }

        public bool Podepis()
        {
            // Certifikat goes to the constructor here and again, through NaplnPropertyEET, to
            // SerioveCisloCertifikatu, so one value serves both.
            EET eet = new EET(this.Certifikat);

            // plnění nejpovinnějších položek.
            NaplnPropertyEET(eet);

            if (eet.PodepisPlatbu())
            {
                BKP = eet.BKP;
                PKP = eet.PKP;
                // Chyba is cleared on success so a message from an earlier failed call does not
                // linger.
                Chyba = "";
                return true;
            }
            else
            {
                // Both codes are blanked on failure so callers cannot read stale values left by a
                // previous successful signing.
                BKP = "";
                PKP = "";
                Chyba = eet.ChybaText;
                return false;
            }
        }

        public bool Odesli()
        {
            EET eet = new EET(this.Certifikat);

            // plnění nejpovinnějších položek.
            NaplnPropertyEET(eet);

            // Unlike Podepis, only FIK and Chyba change here; BKP and PKP keep whatever the last
            // Podepis call left.
            if (eet.OdesliPlatbu())
            {
                FIK = eet.FIK;
                Chyba = "";
                return true;
            }
            else
            {
                FIK = "";
                // Joins code and text with one space, so code 5 with text "abc" gives "5 abc".
                Chyba = string.Format("{0} {1}", eet.ChybaKod, eet.ChybaText);
                return false;
            }
        }

        /// <summary>
        /// Both Podepis and Odesli call this right after construction, so a new input property must
        /// also be mapped here to reach the library. The outputs FIK, BKP, PKP and Chyba are never
        /// copied.
        /// </summary>
        private void NaplnPropertyEET(EET eet)
        {
            eet.PoradCis = PoradoveCislo;
            eet.DatTrzby = DatumTrzby;
            eet.CelkTrzba = CelkemTrzba;
            eet.ZaklDan1 = this.ZakladZakladni;
            eet.Dan1 = this.DanZakladni;
            eet.ZaklDan2 = this.ZakladSnizena;
            eet.Dan2 = this.DanSnizena;
            eet.ZaklDan3 = this.ZakladDruhaSnizena;
            eet.Dan3 = this.DanDruhaSnizena;
            eet.ZaklNepodlDph = BezDane;
            eet.DicPopl = this.DicPoplatnika;
            eet.IdProvoz = this.ProvozovnaID;
            eet.IdPokl = this.PokladnaID;
            eet.PrvniZaslani = PrvniZaslani;
            eet.SerioveCisloCertifikatu = Certifikat;
            eet.TestovaciRezim = TestovaciRezim;
            eet.Playground = Playground;
            eet.CekatSekund = CekatSekund;
        }
    }
}
