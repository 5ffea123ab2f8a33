/*
 * Exposes standard COM HRESULT codes as signed ints, which commands return as their result.
 */
namespace Calrofen.AutoUpdate.UpdateHelper.Interop
{
    public static class Hresult
    {
        public static int S_OK => 0;

        public static int E_FAIL => unchecked((int)0x80004005);

        public static int E_ABORT => unchecked((int)0x80004004);
    }
}
