/*
 * User access flags, the client name, and lists of model and permission names, all held as public
 * fields.
 */
using System.Collections.Generic;

namespace Quavenor.Rest.Dto
{
	public class UserDto
	{
        public bool ClientHasMobileAccess, UserHasMobileAccess;

        public string Client;
        public List<string> Models, Permissions;
    }
}
