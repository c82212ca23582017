/*
 * Issues a signed JWT for a user id. The token carries the user id, an empty hospital id and the
 * fixed AdminDeviceId, and is signed with HMAC-SHA256 using the static SecretKey, so any party
 * that checks the token must use the same key bytes.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using MPenChartEditor.Common;

namespace MPenChartEditor.Util
{
    public static class TokenUtil
    {
        /// <summary>
        /// The key and the token handler are created once and shared by every call.
        /// </summary>
        private static readonly SymmetricSecurityKey SecretKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes("PLACEHOLDER_TOKEN_SIGNING_KEY_0000000000"));
        private static readonly JwtSecurityTokenHandler TokenHandler = new JwtSecurityTokenHandler();
        private const string AdminDeviceId = "PLACEHOLDER_DEVICE_ID";

        public static string GetToken(string userId)
        {
            var identity = new ClaimsIdentity();
            identity.AddClaim(new Claim(Constants.CustomNames.HospitalId, ""));
            identity.AddClaim(new Claim(Constants.CustomNames.UserId, userId));
            identity.AddClaim(new Claim(Constants.CustomNames.DeviceId, AdminDeviceId));

            var now = DateTime.UtcNow;
            // The token expires eight hours after the current UTC time.
            now = now.AddHours(8);
            // The expiry is rebuilt from its tick count and marked as Utc, so the exp claim is
            // computed from UTC.
            var expires = DateTime.SpecifyKind(DateTime.FromBinary(now.Ticks), DateTimeKind.Utc);
            var token = TokenHandler.CreateToken(new SecurityTokenDescriptor
            {
                Subject = identity,
                Issuer = "NorlaDor Bearer Token",
                Expires = expires,
                SigningCredentials = new SigningCredentials(SecretKey, SecurityAlgorithms.HmacSha256Signature),
        });

            // WriteToken serializes the token to the compact header.payload.signature string.
            return TokenHandler.WriteToken(token);
        }
    }
}
