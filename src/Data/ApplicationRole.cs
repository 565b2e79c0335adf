/*
 * Identity role with no extra members, used as the context's role type.
 */
using Microsoft.AspNetCore.Identity;

namespace misatix.Data
{
    public class ApplicationRole : IdentityRole
    {
    }
}
