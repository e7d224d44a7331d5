// Stand-in for the Windows Firewall COM API (NetFwTypeLib, FirewallAPI.dll): the members ValtaNix.Service
// calls. The policy only records the rules it is told to add (process-wide); nothing reaches a firewall.
namespace NetFwTypeLib
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public enum NET_FW_ACTION_
	{
		NET_FW_ACTION_ALLOW = 1
	}

	public enum NET_FW_RULE_DIRECTION_
	{
		NET_FW_RULE_DIR_IN = 1,
		NET_FW_RULE_DIR_OUT = 2
	}

	public interface INetFwRule
	{
		string Name { get; set; }
		string Description { get; set; }
		string ApplicationName { get; set; }
		string serviceName { get; set; }
		int Protocol { get; set; }
		string LocalPorts { get; set; }
		string RemotePorts { get; set; }
		NET_FW_RULE_DIRECTION_ Direction { get; set; }
		string InterfaceTypes { get; set; }
		bool Enabled { get; set; }
		string Grouping { get; set; }
		int Profiles { get; set; }
		NET_FW_ACTION_ Action { get; set; }
	}

	public interface INetFwRules : IEnumerable
	{
		void Add(INetFwRule rule);
	}

	public interface INetFwPolicy2
	{
		INetFwRules Rules { get; }
	}

	/// <summary>A firewall rule (ProgID HNetCfg.FWRule).</summary>
	public class NetFwRule : INetFwRule
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public string ApplicationName { get; set; }
		public string serviceName { get; set; }
		public int Protocol { get; set; }
		public string LocalPorts { get; set; }
		public string RemotePorts { get; set; }
		public NET_FW_RULE_DIRECTION_ Direction { get; set; }
		public string InterfaceTypes { get; set; }
		public bool Enabled { get; set; }
		public string Grouping { get; set; }
		public int Profiles { get; set; }
		public NET_FW_ACTION_ Action { get; set; }
	}

	/// <summary>The firewall policy (ProgID HNetCfg.FwPolicy2); every instance sees the same recorded rules.</summary>
	public class NetFwPolicy2 : INetFwPolicy2
	{
		private static readonly RecordedRules Recorded = new RecordedRules();

		public INetFwRules Rules
		{
			get { return Recorded; }
		}

		private sealed class RecordedRules : INetFwRules
		{
			private readonly List<INetFwRule> rules = new List<INetFwRule>();

			public void Add(INetFwRule rule)
			{
				lock (this.rules) { this.rules.Add(rule); }
			}

			public IEnumerator GetEnumerator()
			{
				lock (this.rules) { return this.rules.ToArray().GetEnumerator(); }
			}
		}
	}

	/// <summary>
	/// Stands in for COM activation by ProgID (Type.GetTypeFromProgID throws NotImplementedException on Mono):
	/// gives the stand-in class of each firewall ProgID.
	/// </summary>
	public static class ComActivation
	{
		public static Type GetTypeFromProgID(string progID)
		{
			switch (progID)
			{
				case "HNetCfg.FwPolicy2":
					return typeof(NetFwPolicy2);
				case "HNetCfg.FWRule":
					return typeof(NetFwRule);
				default:
					return null;
			}
		}
	}
}
