/*
 * Declares three enums with fixed underlying types: four-letter stream tags, string encoding kinds
 * and tape attribute bits.
 */
namespace PrinoVex.Product.BKFRepair
{


    /// <summary>
    /// Each value is its name's four ASCII letters read as a little-endian uint, e.g. STAN: S=0x53,
    /// T=0x54, A=0x41, N=0x4E gives 0x4E415453.
    /// </summary>
    internal enum StreamType : uint
    {
        STAN = 0x4E415453,
        SPAR = 0x52415053,
        ADAT = 0x54414441,
        NTEA = 0x4145544E,
        NACL = 0x4C43414E,
        NTED = 0x4445544E,
        NTQU = 0x5551544E,
        NTPR = 0x5250544E,
        NTRP = 0x5052544E,
        NTOI = 0x494F544E,
        SPAD = 0x44415053,
        PNAM = 0x4D414E50,
        FNAM = 0x4D414E46,
        CSUM = 0x4D555343,
        CRPT = 0x54505243,
        TSMP = 0x504D5354,
        TFDD = 0x44444654,
        MAP2 = 0x3250414D,
        FDD2 = 0x32444446,
        CPAD = 0x44415043,

    }


    /// <summary>
    /// Backed by byte, so each value fits in one byte, and zero maps to None.
    /// </summary>
    public enum StringCodeType : byte
    {
        None = 0x00,
        ANSI = 0x01,
        Unicode = 0x02,
    }


    internal enum TapeAttributes : uint
    {
        /// <summary>
        /// Each member is a separate single bit, so the two can be combined with OR and tested with
        /// AND.
        /// </summary>
        TAPE_SOFT_FILEMARK_BIT = 0x00000001,
        TAPE_MEDIA_LABEL_BIT = 0x00000002
    }
}
