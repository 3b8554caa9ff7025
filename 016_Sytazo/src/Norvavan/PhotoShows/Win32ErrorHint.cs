/*
 * Holds one public string constant whose text repeats its own name.
 */
namespace Sytazo.Norvavan.PhotoShows {

    public static class Win32ErrorHint {
        public const string OutofMemoryOrNameOverLength = "OutofMemoryOrNameOverLength";

    }

}
