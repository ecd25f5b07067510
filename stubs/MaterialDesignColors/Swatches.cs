// Stand-in for MaterialDesignColors (not available here): the Material Design palette swatches
// (light 300, mid 500, dark 700 shades) that PaletteHelper.ReplacePrimaryColor applies.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace MaterialDesignColors
{
    public class Swatch
    {
        public Swatch(string name, Color light, Color mid, Color dark) { Name = name; Light = light; Mid = mid; Dark = dark; }
        public string Name { get; }
        public Color Light { get; }
        public Color Mid { get; }
        public Color Dark { get; }
    }

    public class SwatchesProvider
    {
        private const string Palette =
            "red E57373 F44336 D32F2F|pink F06292 E91E63 C2185B|purple BA68C8 9C27B0 7B1FA2|deeppurple 9575CD 673AB7 512DA8|" +
            "indigo 7986CB 3F51B5 303F9F|blue 64B5F6 2196F3 1976D2|lightblue 4FC3F7 03A9F4 0288D1|cyan 4DD0E1 00BCD4 0097A7|" +
            "teal 4DB6AC 009688 00796B|green 81C784 4CAF50 388E3C|lightgreen AED581 8BC34A 689F38|lime DCE775 CDDC39 AFB42B|" +
            "yellow FFF176 FFEB3B FBC02D|amber FFD54F FFC107 FFA000|orange FFB74D FF9800 F57C00|deeporange FF8A65 FF5722 E64A19|" +
            "brown A1887F 795548 5D4037|grey E0E0E0 9E9E9E 616161|bluegrey 90A4AE 607D8B 455A64";

        public IEnumerable<Swatch> Swatches { get; } = Palette.Split('|').Select(s => s.Split(' '))
            .Select(p => new Swatch(p[0], Hex(p[1]), Hex(p[2]), Hex(p[3]))).ToList();

        private static Color Hex(string rgb) => (Color)ColorConverter.ConvertFromString("#" + rgb);
    }
}
