/*
 * Holds one shared no-token service aimed at the configured edu host, created when the type is
 * first used.
 */
using Sytazo.IxvaVex.Api;

namespace Sytazo.IxvaVex.Foundation
{
    public class SiaWebServiceFactory
    {
        public SiaWebServiceFactory()
        {}

        public static ISiaWebService ServiceWithoutToken { get; } = new SiaWebService(false)
        {
            Host = CustomText.EduHost,
        };
    }
}
