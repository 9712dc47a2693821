#!/usr/bin/env bash
# Builds Program once, then runs each test's commands on a fresh copy of stubs/metabase.txt and
# compares all that they print, errors included, with the expected text.
cd "$(dirname "$0")/.." || exit 1
dotnet build --nologo -v q -o bin/tests >/dev/null || exit 1
program=$PWD/bin/tests/Program.dll
passed=0
failed=0

# check NAME EXPECTED COMMAND...: each command is a line of arguments, run in order
check()
{
	local name=$1 expected=$2 work output
	shift 2
	work=$(mktemp -d)
	cp stubs/metabase.txt "$work"
	output=$(cd "$work" && for command in "$@"; do dotnet "$program" $command 2>&1; done)
	if [ "$output" == "$expected" ]
	then
		passed=$((passed + 1))
	else
		failed=$((failed + 1))
		printf 'FAIL %s: expected\n%s\ngot\n%s\n' "$name" "$expected" "$output"
	fi
	rm -rf "$work"
}

check usage "usage: Program list_site | show_site ID | list_domain ID | add_domain ID DOMAIN | del_domain ID DOMAIN | list_app | show_app NAME | del_app NAME | remove_app_site NAME" ""
check list_site $'IIS://localhost/W3SVC/1\nIIS://localhost/W3SVC/2' "list_site"
check list_app $'DefaultAppPool\nShopPool' "list_app"
check show_app "AppPoolIdentityType=2 " "show_app DefaultAppPool"
check show_site $'IIS://localhost/W3SVC/1/ROOT/images\nAppPoolId=DefaultAppPool \nPath=C:\\inetpub\\wwwroot ' "show_site 1"
check list_domain $'example.com\nwww.example.com' "list_domain 1"
check add_domain $'shop.example.org\nnew.example.org' "add_domain 2 new.example.org" "add_domain 2 new.example.org" "list_domain 2"
check del_domain "www.example.com" "del_domain 1 example.com" "list_domain 1" "del_domain 1 www.example.com" "list_domain 1"
check remove_app_site "IIS://localhost/W3SVC/1" "remove_app_site ShopPool" "list_site"
check del_app "ShopPool" "del_app DefaultAppPool" "list_app"

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
