#!/usr/bin/env bash
# Makes the test set that Sample.cs names (testSet) in this folder, with Debian's zint and
# ImageMagick's convert (apt-get install zint imagemagick). Every symbol gets a wide white margin,
# so no bar touches the edge after rotation.
# Names: ean128_A_S = GS1-128 with an (01) GTIN, rotated A degrees, zint scale S;
# ima_300dpi_90 = 300 dpi, rotated 90; scan_* and barcode_scan* = a little blurred and
# greyed, as a scanner gives them; code128_180.png (not in the test set) = Code 128 turned upside down.
set -euo pipefail
cd "$(dirname "$0")"
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT

# make OUT ANGLE SCALE ZINT-ARGS... [-- CONVERT-ARGS...]
make() {
	local out=$1 angle=$2 scale=$3
	shift 3
	local zargs=() cargs=()
	while [ $# -gt 0 ] && [ "$1" != "--" ]; do zargs+=("$1"); shift; done
	[ $# -gt 0 ] && shift
	cargs=("$@")
	zint --scale="$scale" --whitesp=10 --vwhitesp=10 "${zargs[@]}" -o "$tmp/in.png"
	convert "$tmp/in.png" -bordercolor white -border 60 -background white -rotate "$angle" \
		-bordercolor white -border 20 ${cargs[@]+"${cargs[@]}"} -strip "$out"
}

gtin='[01]09501101530003'
make IT_04_2.jpg 0 2 -b CODE128 -d "IT04-2021" -- -quality 90
make ima_300dpi_90.png 90 3 -b CODE128 -d "IMA300" -- -units PixelsPerInch -density 300
make ean128_5_4.png 5 4 -b GS1_128 -d "$gtin"
make ean128_90_2.png 90 2 -b GS1_128 -d "$gtin"
make ean128_90_1.GIF 90 1 -b GS1_128 -d "$gtin"
make ean128_266_3.png 266 3 -b GS1_128 -d "$gtin"
make ean128_111_3.png 111 3 -b GS1_128 -d "$gtin"
make ean128_10_2.png 10 2 -b GS1_128 -d "$gtin"
make ean128_0_2.png 0 2 -b GS1_128 -d "$gtin"
make ean128_45_4.png 45 4 -b GS1_128 -d "$gtin"
make ean128_45_3.png 45 3 -b GS1_128 -d "$gtin"
make ean128_30_3.png 30 3 -b GS1_128 -d "$gtin"
make ean128_60_3.png 60 3 -b GS1_128 -d "$gtin"
make ean13_0_3.png 0 3 -b EANX -d "590123412345"
make ean8.png 0 2 -b EANX -d "9638507"
make upca.png 0 2 -b UPCA -d "72527273070"
make upce.png 0 2 -b UPCE -d "0123456"
make upce_2.png 0 3 -b UPCE -d "0654321"
make code39.png 0 2 -b CODE39 -d "CODE-39 TEST"
make scan_ean1.gif 0 2 -b EANX -d "400638133393" -- -blur 0x0.7 -level -10%,110%
make scan_ean2.png 2 2 -b EANX -d "871125300120" -- -blur 0x0.7 -level -10%,110%
make identcode.PNG 0 2 -b DPIDENT -d "56310243031"
make scan_ean4.png 0 3 -b EANX -d "978014300723" -- -blur 0x0.7 -level -10%,110%
make ean13_shoe.png 0 2 -b EANX -d "400123456789"
make i25.png 0 2 -b C25INTER -d "1234567890"
make barcode_scan7_i125.png 0 2 -b C25INTER -d "0987654321" -- -blur 0x0.7 -level -10%,110%
make barcode_scan3_code128.png 0 2 -b CODE128 -d "SCAN-128" -- -blur 0x0.7 -level -10%,110%
make barcode_scan5_ean13.png 0 2 -b EANX -d "501234567890" -- -blur 0x0.7 -level -10%,110%
make barcode_scan_code39.png 0 2 -b CODE39 -d "SCAN39" -- -blur 0x0.7 -level -10%,110%
make code128_180.png 180 2 -b CODE128 -d "ABC-1234"
