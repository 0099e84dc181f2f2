#!/bin/bash
# Stand-in of the Xamarin.Android resource build: Debian's aapt makes R.java from the app's Resources
# (lower-cased, .axml as .xml, as Xamarin hands them to aapt), and this turns it into zalraLin.Resource.
set -e
app=$1; out=$2aapt; fw=$(dirname "$0")/framework; names=()
rm -rf "$out"; mkdir -p "$out/res" "$out/gen"
aapt package -f -x -M "$fw/AndroidManifest.xml" -S "$fw/res" -F "$out/android.apk"
for f in "$app"/Resources/*/*; do
    d=$(basename "$(dirname "$f")"); n=$(basename "$f"); b=${n%.*}; e=${n##*.}
    mkdir -p "$out/res/$d"; cp "$f" "$out/res/$d/${b,,}.${e/axml/xml}"
    names+=(-e "s/\b${b,,}=/$b=/")
done
aapt package -f -m -J "$out/gen" -M "$app/Properties/AndroidManifest.xml" -S "$out/res" -I "$out/android.apk"
sed -E -e '/^(\/\*| \*)/d' -e 's/^package (.*);/namespace \1 {/' -e 's/public final class R/public partial class Resource/' \
    -e 's/public static final class (.)/public partial class \u\1/' -e 's/public static final int/public const int/' \
    "${names[@]}" "$out"/gen/*/R.java > "$2Resource.cs"
echo "}" >> "$2Resource.cs"
