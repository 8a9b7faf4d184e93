#!/bin/sh
# Stand-in for the MDAC installer: registers MDAC 2.8 in HKEY_LOCAL_MACHINE as Mono keeps it
# (the folder MONO_REGISTRY_PATH names), the key and values that 3PStart's CheckMDAC reads.
key="${MONO_REGISTRY_PATH:?MONO_REGISTRY_PATH is not set}/LocalMachine/software/microsoft/dataaccess"
mkdir -p "$key"
cat > "$key/values.xml" <<XML
<values>
<value name="Version"
type="string">2.81.1117.0</value>
<value name="FullInstallVer"
type="string">2.81.1117.0</value>
</values>
XML
