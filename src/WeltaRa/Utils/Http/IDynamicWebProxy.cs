using System;
using System.Collections.Generic;
using System.Net;

namespace WeltaRa.Utils.Http;

/// <summary>
/// The proxies (system settings or PAC file) to try for an address.
/// </summary>
public interface IDynamicWebProxy
{
    /// <summary>
    /// The proxy URLs to try in order; empty when the address goes direct.
    /// </summary>
    List<string> GetProxiesForUri(Uri? uri);
    ICredentials? Credentials { get; }
    bool ShouldBypassProxy { get; }
    bool SkipServerCertificateValidation { get; }
    bool IsPacProxyUrl(string proxyUrl);
}
