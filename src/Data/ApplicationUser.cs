/*
 * Identity user with no extra members, used as the context's user type.
 */
using Microsoft.AspNetCore.Identity;

namespace misatix.Data
{
    public class ApplicationUser : IdentityUser
    {
    }
}
