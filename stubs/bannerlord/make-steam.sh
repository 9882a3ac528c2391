#!/usr/bin/env bash
# STAND-IN for Steam and Bannerlord (the host programs), for tests and tries on Linux; not the real thing.
# Lays out under DIR a Steam root (steam.sh and steam.exe markers, steamapps/libraryfolders.vdf naming a
# second library), the game in that second library (Native with a version, Multiplayer, one optional mod,
# and a stand-in bin/Win64_Shipping_Client/Bannerlord.exe) and the modpack's empty workshop item folder.
# With a VERSION, the modpack (module CI_EVENT) is laid into that workshop folder too.
# The stand-in game appends its arguments and the direct-join file it finds to launches.log beside it,
# then stays up for BANNERLORD_STUB_SECONDS (default 120), or exits at once when BANNERLORD_STUB_EXIT is set.
# Usage: make-steam.sh DIR [VERSION]
set -euo pipefail
dir=${1:?usage: make-steam.sh DIR [VERSION]}
version=${2:-}
steam="$dir/Steam"
library="$dir/Library2"
game="$library/steamapps/common/Mount & Blade II Bannerlord"
item="$library/steamapps/workshop/content/261550/3245522442"

module() { # folder id name version [official]
  mkdir -p "$1"
  printf '<Module>\n  <Id value="%s"/>\n  <Name value="%s"/>\n  <Version value="%s"/>\n%s</Module>\n' \
    "$2" "$3" "$4" "${5:+  <Official value=\"true\"/>
}" > "$1/SubModule.xml"
}

mkdir -p "$steam/steamapps" "$game/bin/Win64_Shipping_Client" "$item"
touch "$steam/steam.sh" "$steam/steam.exe"
cat > "$steam/steamapps/libraryfolders.vdf" <<EOF
"libraryfolders"
{
	"0"
	{
		"path"		"$steam"
	}
	"1"
	{
		"path"		"$library"
	}
}
EOF
module "$game/Modules/Native" Native Native v1.2.12 official
module "$game/Modules/Multiplayer" Multiplayer Multiplayer v1.2.12 official
module "$game/Modules/BetterBanners" BetterBanners "Better Banners" v0.3.1

cat > "$game/bin/Win64_Shipping_Client/Bannerlord.exe" <<'EOF'
#!/bin/bash
# STAND-IN for Bannerlord.exe, laid out by stubs/bannerlord/make-steam.sh.
log="$(dirname "$0")/launches.log"
join="${XDG_CONFIG_HOME:-$HOME/.config}/DraveVel/direct-join.json"
echo "args: $*" >> "$log"
if [ -f "$join" ]; then echo "join: $(tr -d '\n' < "$join")" >> "$log"; fi
if [ -n "${BANNERLORD_STUB_EXIT:-}" ]; then exit 0; fi
end=$((SECONDS + ${BANNERLORD_STUB_SECONDS:-120}))
while [ "$SECONDS" -lt "$end" ]; do sleep 1; done
EOF
chmod +x "$game/bin/Win64_Shipping_Client/Bannerlord.exe"

if [ -n "$version" ]; then
  module "$item" CI_EVENT "CI Modpack" "$version"
  mkdir -p "$item/bin/Win64_Shipping_Client" "$item/ModuleData"
  printf 'CI modpack %s\n' "$version" > "$item/bin/Win64_Shipping_Client/CI.dll"
  printf '<Items version="%s"/>\n' "$version" > "$item/ModuleData/items.xml"
fi
echo "$steam"
