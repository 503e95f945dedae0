/*
 * The app's addresses and fixed values. The REST base address comes from the environment variable
 * RECRUITMENT_API_URL, so a run can point the app at any server; the token endpoint and the video
 * host derive from the same base.
 */
using System;

namespace ZalveTo.Recruitment.Core
{
    public static class Consts
    {
        public static readonly string RestApiBaseAddress = (Environment.GetEnvironmentVariable("RECRUITMENT_API_URL") ?? "http://127.0.0.1:5080/api").TrimEnd('/');
        public static readonly string AuthorizationApiBaseAddress = RestApiBaseAddress + "/token";
        public static readonly string VideoHostAddress = RestApiBaseAddress + "/wistia";
        public const string AuthorizationApiClientId = "recruitment-app";
        public const string AuthorizationApiClientSecret = "recruitment-secret";
        public const string AuthorizationApiScope = "recruitment-api";
        // Key of the cipher that Crypto.Encrypt uses for the application's sensitive fields.
        public const string EncryptionKey = "recruitment-app-encryption-key";
        public const bool AutoFill = false;
        public const bool IsDev = false;
        public const int DefaultId = 0;
    }
}
