/*
 * Stand-in for PrinoVexZipLib.dll, the maker's native library, which cannot be had here.
 * It exports the one call that PrinoVex.Zip.ZipFile makes:
 *     int uncompress(byte[] dest, ref int destLen, byte[] source, int sourceLen)
 * and inflates the raw deflate data that a zip entry holds by handing on to zlib.
 * Returns zlib's Z_OK (0) on success and sets *destLen to the bytes written.
 */
#include <string.h>
/* zlib declares an uncompress of its own: keep its name out of the way of this one */
#define uncompress zlib_uncompress
#include <zlib.h>
#undef uncompress

int uncompress(unsigned char *dest, int *destLen, const unsigned char *source, int sourceLen)
{
    z_stream stream;
    int result;

    memset(&stream, 0, sizeof(stream));
    if (inflateInit2(&stream, -MAX_WBITS) != Z_OK)
        return Z_STREAM_ERROR;
    stream.next_in = (unsigned char *)source;
    stream.avail_in = (unsigned int)sourceLen;
    stream.next_out = dest;
    stream.avail_out = (unsigned int)*destLen;
    result = inflate(&stream, Z_FINISH);
    *destLen = (int)stream.total_out;
    inflateEnd(&stream);
    return result == Z_STREAM_END ? Z_OK : (result == Z_OK ? Z_BUF_ERROR : result);
}
