/*
 * Defines a Unity asset type that lists services by name with an enabled flag, plus the default
 * asset name and its path under a Resources folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MilenorServiceConfigurationEntry 
{
	public string ServiceName;
	public bool IsEnabled;
}

public class MilenorStartupConfiguration : ScriptableObject
{
	public static readonly string CONFIGURATION_DEFAULTNAME = "milenorStartupConfiguration";
	public static readonly string CONFIGURATIONS_PATH = "Milenor/Resources/" + CONFIGURATION_DEFAULTNAME + ".asset";
	
	public List<MilenorServiceConfigurationEntry> ConfigurationEntries;
}
