/*
 * Contract for signing in, silently or interactively, and for signing out, each reporting success
 * as a bool.
 */
using System.Threading.Tasks;

namespace Quavenor.Services
{
    public interface IAuthenticationService
    {
        Task<bool> SignOut();

        Task<bool> SignIn(bool trySilentSignIn);

        Task<bool> SilentSignIn(string method);
    }
}
