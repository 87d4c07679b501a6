/*
 * Fills one sale through IAXEET, with the certificate taken from args[0], then prints what Podepis
 * gives with BKP, PKP and Chyba, and what Odesli gives with FIK and Chyba.
 */
using System;
using AXEET;

/// <summary>
/// Pokladna: vyplní tržbu přes IAXEET, podepíše ji a odešle.
/// </summary>
internal static class Priklad
{
    private static void Main(string[] args)
    {
        IAXEET trzba = new EETtrzba();
        trzba.Certifikat = args[0];
        trzba.DicPoplatnika = "CZ00000019";
        trzba.ProvozovnaID = "11";
        trzba.PokladnaID = "P2";
        trzba.PoradoveCislo = "3";
        trzba.DatumTrzby = DateTime.Now;
        trzba.CelkemTrzba = 121m;
        trzba.ZakladZakladni = 100m;
        trzba.DanZakladni = 21m;
        trzba.Playground = true;
        // Arguments are evaluated left to right, so the codes are read after Podepis has run.
        Console.WriteLine("Podepis {0}\nBKP {1}\nPKP {2}\nChyba {3}", trzba.Podepis(), trzba.BKP, trzba.PKP, trzba.Chyba);
        Console.WriteLine("Odesli {0}\nFIK {1}\nChyba {2}", trzba.Odesli(), trzba.FIK, trzba.Chyba);
    }
}
