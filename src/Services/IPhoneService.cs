/*
 * Contract for starting a phone call to a given number.
 */
namespace Quavenor.Services
{
    public interface IPhoneService
    {
        void PlacePhoneCall(string number);
    }
}
