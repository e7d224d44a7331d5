namespace ValtaNix.Service {
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using NetFwTypeLib;
	using log4net;
	// Mono has no COM activation by ProgID: Type.GetTypeFromProgID resolves through the NetFwTypeLib stand-in.
	using Type = NetFwTypeLib.ComActivation;

	/// <summary>
	/// Provides method for interacting with Windows firewall
	/// </summary>
	internal static class FirewallManager {
		private static readonly ILog Log = LogManager.GetLogger(typeof(FirewallManager));

		#region Fields
		/// <summary>
		/// prog Id for the firewall
		/// </summary>
		private const string FirewallPolicyProgId = "HNetCfg.FwPolicy2";
		/// <summary>
		/// prog id for the fire wall rule
		/// </summary>
		private const string FirewallRuleProgId = "HNetCfg.FWRule";
		/// <summary>
		/// IANA protocol number of UDP
		/// </summary>
		private const int UdpProtocol = 17;
		/// <summary>
		/// IANA protocol number of TCP
		/// </summary>
		private const int TcpProtocol = 6;
		#endregion

		#region Methods

		/// <summary>
		/// Authorize a specific application for all protocols and local ports
		/// </summary>
		/// <param name="applicationPath">The path of the app to authorize</param>
		/// <returns>True if the application can be authorized</returns>
		public static bool AuthorizeApplication(string applicationPath) {
			Log.Info("Creating firewall rules...");
			try {
				// A fresh policy object and a fresh rule object are created for each call. The
				// rules are persisted through Rules.Add on the system firewall.
				INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallPolicyProgId));
				if (firewallPolicy != null) {
					INetFwRule firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
					if (firewallRule != null) {
						firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
						firewallRule.Grouping = ThemeInfo.SoftwareName;
						// The name is the only key IsRuleAlreadyPresent uses. Renaming a rule adds
						// a second rule next to the old one instead of replacing it.
						firewallRule.Name = ThemeInfo.SoftwareName + " (SSDP-in)";
						firewallRule.Description = string.Format(CultureInfo.InvariantCulture, Resources.SsdpFirewallRuleDescriptionTemplate, ThemeInfo.SoftwareName);
						// The SSDP rules target the ssdpsrv service hosted in svchost, not this
						// process. UDP port 1900 is the SSDP port.
						firewallRule.ApplicationName = @"%systemroot%\system32\svchost.exe";
						firewallRule.serviceName = "ssdpsrv";
						firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
						firewallRule.Enabled = true;
						firewallRule.InterfaceTypes = "All";
						firewallRule.Protocol = UdpProtocol;
						firewallRule.LocalPorts = "1900";
						// int.MaxValue sets every profile bit, so the rule applies to the domain,
						// private and public profiles.
						firewallRule.Profiles = int.MaxValue;
						if (!IsRuleAlreadyPresent(firewallPolicy, firewallRule)) {
							firewallPolicy.Rules.Add(firewallRule);
						}
					}

					firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
					if (firewallRule != null) {
						firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
						firewallRule.Grouping = ThemeInfo.SoftwareName;
						firewallRule.Name = ThemeInfo.SoftwareName + " (SSDP-out)";
						firewallRule.Description = string.Format(CultureInfo.InvariantCulture, Resources.SsdpFirewallRuleDescriptionTemplate, ThemeInfo.SoftwareName);
						firewallRule.ApplicationName = @"%systemroot%\system32\svchost.exe";
						firewallRule.serviceName = "ssdpsrv";
						firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
						firewallRule.Enabled = true;
						firewallRule.InterfaceTypes = "All";
						firewallRule.Protocol = UdpProtocol;
						firewallRule.RemotePorts = "1900";
						firewallRule.Profiles = int.MaxValue;
						if (!IsRuleAlreadyPresent(firewallPolicy, firewallRule)) {
							firewallPolicy.Rules.Add(firewallRule);
						}
					}

					firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
					if (firewallRule != null) {
						firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
						firewallRule.Grouping = ThemeInfo.SoftwareName;
						firewallRule.Name = ThemeInfo.SoftwareName + " (HTTPS-out)";
						firewallRule.Description = string.Format(CultureInfo.InvariantCulture, Resources.HttpsFirewallRuleDescriptionTemplate, ThemeInfo.SoftwareName);
						// Unlike the SSDP rules, the outbound HTTPS rule is bound to the given
						// application path.
						firewallRule.ApplicationName = applicationPath;
						firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
						firewallRule.Enabled = true;
						firewallRule.InterfaceTypes = "All";
						firewallRule.Protocol = TcpProtocol;
						firewallRule.RemotePorts = "443";
						firewallRule.Profiles = int.MaxValue;
						if (!IsRuleAlreadyPresent(firewallPolicy, firewallRule)) {
							firewallPolicy.Rules.Add(firewallRule);
						}
					}

					// True is returned once the policy exists, even if a rule object could not be
					// created.
					return true;
				}
			} catch (COMException) {
				// ignored on purpose
				return true;
			}

			// This is reached only when the policy object is null.
			return false;
		}

		/// <summary>
		/// Adds an exception on firewall so that any remote computer (typically, any network device) can send UDP datagrams to this component (necessary for L.A.N. usage)
		/// </summary>
		/// <param name="title">The name of the firewall rule</param>
		/// <param name="portNumber">A port number, as an int</param>
		/// <param name="description">A description sentence that will appear as a comment on this firewall exception</param>
		/// <returns>True if successful, False if failed</returns>
		public static bool GloballyOpenPort(string title, int portNumber, string description) {
			try {
				INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallPolicyProgId));
				if (firewallPolicy != null) {
					INetFwRule firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
					if (firewallRule != null) {
						firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
						firewallRule.Name = title;
						firewallRule.Description = description;
						// The protocol is set to UDP, so the rule covers UDP datagrams on this local
						// port.
						firewallRule.Protocol = UdpProtocol;
						firewallRule.LocalPorts = portNumber.ToString(CultureInfo.InvariantCulture); // portNumber
						firewallRule.Enabled = true;
						firewallRule.InterfaceTypes = "All";
						if (!IsRuleAlreadyPresent(firewallPolicy, firewallRule)) {
							firewallPolicy.Rules.Add(firewallRule);
						}
						return true;
					}
				}
			} catch (COMException) {
				// ignored on purpose
				return true;
			}
			return false;
		}

		/// <summary>
		/// return true is the current rule is present in the firewall, false otherwise
		/// </summary>
		/// <param name="firewallPolicy">The firewall </param>
		/// <param name="firewallRule">The rule to look for</param>
		/// <returns>True if a rule with the same name exists</returns>
		private static bool IsRuleAlreadyPresent(INetFwPolicy2 firewallPolicy, INetFwRule firewallRule) {
			// Only names are compared. An existing rule with the same name but different ports or
			// protocol is left unchanged.
			foreach (INetFwRule existingRule in firewallPolicy.Rules) {
				if (existingRule.Name == firewallRule.Name) {
					return true;
				}
			}
			return false;

		}
		#endregion
	}
}
