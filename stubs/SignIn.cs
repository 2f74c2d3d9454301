// Stand-in for the sign-in service: signs in whoever asks, with the name and role that the query gives.
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;

namespace Rennovik.Controllers
{
    public class AccountController : Controller
    {
        public async Task<ActionResult> Login(string user = "user", string role = null, string ReturnUrl = "/")
        {
            var identity = new ClaimsIdentity([new(ClaimTypes.Name, user), new(ClaimTypes.PrimarySid, user)], "Cookies");
            if (role != null) identity.AddClaim(new(ClaimTypes.Role, role));
            await HttpContext.SignInAsync(new(identity));
            return LocalRedirect(ReturnUrl);
        }

        public ActionResult AccessDenied() => StatusCode(403);
    }
}
