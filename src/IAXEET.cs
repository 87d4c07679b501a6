/*
 * Declares the dispatch-only COM contract that EETtrzba implements, giving each operation and
 * property a fixed dispatch identifier from 1 to 24. Late-bound clients call members by these
 * numbers, so the GUID and the DispId values must stay stable for existing callers to keep
 * working.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AXEET
{
    [Guid("6A9896CC-CAF1-4D80-A305-4055B2F99A35")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAXEET
    {
        /// <summary>
        /// Both methods return true on success; on failure, details are read afterwards from Chyba.
        /// </summary>
        [DispId(1)]
        bool Odesli();

        [DispId(2)]
        bool Podepis();

        [DispId(3)]
        string Certifikat { get; set; }

        [DispId(4)]
        decimal CelkemTrzba { get; set; }

        [DispId(5)]
        decimal ZakladZakladni { get; set; }

        [DispId(6)]
        decimal ZakladSnizena { get; set; }

        [DispId(7)]
        decimal ZakladDruhaSnizena { get; set; }
        [DispId(8)]
        decimal DanZakladni { get; set; }

        [DispId(9)]
        decimal DanSnizena { get; set; }

        [DispId(10)]
        decimal DanDruhaSnizena { get; set; }

        [DispId(11)]
        decimal BezDane { get; set; }

        [DispId(12)]
        string ProvozovnaID { get; set; }

        [DispId(13)]
        string PokladnaID { get; set; }

        [DispId(14)]
        string PoradoveCislo { get; set; }

        [DispId(15)]
        DateTime DatumTrzby { get; set; }

        [DispId(16)]
        string DicPoplatnika { get; set; }

        /// <summary>
        /// FIK, BKP, PKP and Chyba have setters, but Odesli and Podepis overwrite them as outputs.
        /// </summary>
        [DispId(17)]
        string FIK { get; set; }

        [DispId(18)]
        string BKP { get; set; }

        [DispId(19)]
        string PKP { get; set; }

        [DispId(20)]
        string Chyba { get; set; }

        [DispId(21)]
        bool TestovaciRezim { get; set; }

        [DispId(22)]
        bool Playground { get; set; }

        [DispId(23)]
        bool PrvniZaslani { get; set; }

        /// <summary>
        /// A new member needs an unused DispId; reusing one would send existing callers to a
        /// different member.
        /// </summary>
        [DispId(24)]
        int CekatSekund { get; set; }

    }
}
