#!/usr/bin/env bash
# Stand-in .NET Framework install for PathFinder (003_Progress) under Mono.
# Not a .NET Framework: it writes the registry values PathFinder reads
# (HKLM\SOFTWARE\Microsoft\.NETFramework: InstallRoot, sdkInstallRoot*, Policy\vX.Y)
# into Mono's file-emulated registry, and empty csc.exe/xsd.exe files under FOLDER
# with the names PathFinder builds (it joins paths with Windows separators).
# Usage: stubs/netfx-registry.sh FOLDER   (registry: $MONO_REGISTRY_PATH, else /etc/mono/registry)
set -e
root=$(mkdir -p "${1:?usage: $0 FOLDER}" && cd "$1" && pwd)
reg=${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/microsoft/.netframework
value() { printf '<value name="%s"\ntype="string">%s</value>\n' "$1" "$2"; }
mkdir -p "$reg/policy/v1.1" "$reg/policy/upgrades"
{ echo '<values>'; value InstallRoot "$root/"; value sdkInstallRootv1.1 "$root/sdk"; echo '</values>'; } > "$reg/values.xml"
{ echo '<values>'; value 4322 3706-4322; echo '</values>'; } > "$reg/policy/v1.1/values.xml"
{ echo '<values>'; value 1.1.4322 1.0.3705; echo '</values>'; } > "$reg/policy/upgrades/values.xml"
touch "$root/v1.1.4322\\csc.exe" "$root/sdk\\Bin\\xsd.exe"
echo "$root"
