#!/bin/sh
# Stand-in for the Jet 4.0 installer: registers Jet 4.0 in HKEY_LOCAL_MACHINE as Mono keeps it
# (the folder MONO_REGISTRY_PATH names), the key that 3PStart's CheckJet reads.
key="${MONO_REGISTRY_PATH:?MONO_REGISTRY_PATH is not set}/LocalMachine/software/microsoft/jet/4.0"
mkdir -p "$key"
printf '<values>\n</values>\n' > "$key/values.xml"
