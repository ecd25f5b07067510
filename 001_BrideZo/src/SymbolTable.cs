/// <summary>
/// Builds a fixed set of 215 public readonly KeyEntry fields when an instance is created, each from
/// a signed int and a small second number. The second numbers take a few repeated values, with 9
/// the most common. The fields cannot be reassigned after construction, and the class itself never
/// reads them. One private bool, declared among the entries, starts false and changes only through
/// SetFlag, with GetFlag returning the last value set. The flag and the entries are independent, so
/// changing one never touches the other.
/// </summary>
internal sealed class SymbolTable
{
    public readonly KeyEntry Entry001 = new KeyEntry(610143319, 9);

    public readonly KeyEntry Entry002 = new KeyEntry(-762283672, 9);

    public readonly KeyEntry Entry003 = new KeyEntry(-1560370159, 0);

    public readonly KeyEntry Entry004 = new KeyEntry(-1227026122, 10);

    public readonly KeyEntry Entry005 = new KeyEntry(1842441676, 9);

    public readonly KeyEntry Entry006 = new KeyEntry(-1583855464, 9);

    public readonly KeyEntry Entry007 = new KeyEntry(1680590444, 2);

    public readonly KeyEntry Entry008 = new KeyEntry(-821936027, 9);

    public readonly KeyEntry Entry009 = new KeyEntry(-194996916, 9);

    public readonly KeyEntry Entry010 = new KeyEntry(1057554980, 9);

    public readonly KeyEntry Entry011 = new KeyEntry(1061054450, 9);

    public readonly KeyEntry Entry012 = new KeyEntry(-1954991794, 9);

    public readonly KeyEntry Entry013 = new KeyEntry(-1729373932, 10);

    public readonly KeyEntry Entry014 = new KeyEntry(-1675159696, 9);

    public readonly KeyEntry Entry015 = new KeyEntry(-833835735, 0);

    public readonly KeyEntry Entry016 = new KeyEntry(-702214894, 6);

    public readonly KeyEntry Entry017 = new KeyEntry(-589053611, 9);

    public readonly KeyEntry Entry018 = new KeyEntry(1913321451, 2);

    public readonly KeyEntry Entry019 = new KeyEntry(-631480195, 4);

    public readonly KeyEntry Entry020 = new KeyEntry(1517552745, 9);

    public readonly KeyEntry Entry021 = new KeyEntry(-1457631734, 9);

    public readonly KeyEntry Entry022 = new KeyEntry(-1853976521, 9);

    public readonly KeyEntry Entry023 = new KeyEntry(-1395834072, 0);

    public readonly KeyEntry Entry024 = new KeyEntry(377422368, 9);

    public readonly KeyEntry Entry025 = new KeyEntry(303261593, 0);

    public readonly KeyEntry Entry026 = new KeyEntry(1198890386, 9);

    public readonly KeyEntry Entry027 = new KeyEntry(749969459, 9);

    public readonly KeyEntry Entry028 = new KeyEntry(2030198483, 0);

    public readonly KeyEntry Entry029 = new KeyEntry(-658665858, 9);

    public readonly KeyEntry Entry030 = new KeyEntry(1514345741, 5);

    public readonly KeyEntry Entry031 = new KeyEntry(-669620852, 9);

    public readonly KeyEntry Entry032 = new KeyEntry(-1278843135, 9);

    public readonly KeyEntry Entry033 = new KeyEntry(-813006700, 9);

    public readonly KeyEntry Entry034 = new KeyEntry(1437101833, 9);

    public readonly KeyEntry Entry035 = new KeyEntry(484988877, 0);

    public readonly KeyEntry Entry036 = new KeyEntry(1927513862, 9);

    public readonly KeyEntry Entry037 = new KeyEntry(-1842703681, 9);

    public readonly KeyEntry Entry038 = new KeyEntry(1286287114, 0);

    public readonly KeyEntry Entry039 = new KeyEntry(-456976107, 9);

    public readonly KeyEntry Entry040 = new KeyEntry(128282550, 0);

    public readonly KeyEntry Entry041 = new KeyEntry(2098988652, 0);

    public readonly KeyEntry Entry042 = new KeyEntry(-1515685948, 9);

    public readonly KeyEntry Entry043 = new KeyEntry(1901177660, 9);

    public readonly KeyEntry Entry044 = new KeyEntry(-146987403, 9);

    public readonly KeyEntry Entry045 = new KeyEntry(823803605, 9);

    public readonly KeyEntry Entry046 = new KeyEntry(-1797051798, 9);

    public readonly KeyEntry Entry047 = new KeyEntry(1157617, 9);

    public readonly KeyEntry Entry048 = new KeyEntry(-1682239473, 9);

    public readonly KeyEntry Entry049 = new KeyEntry(-1001221523, 9);

    public readonly KeyEntry Entry050 = new KeyEntry(1273790937, 9);

    public readonly KeyEntry Entry051 = new KeyEntry(1848603195, 0);

    public readonly KeyEntry Entry052 = new KeyEntry(-993251064, 6);

    public readonly KeyEntry Entry053 = new KeyEntry(1272249795, 9);

    public readonly KeyEntry Entry054 = new KeyEntry(458113090, 9);

    public readonly KeyEntry Entry055 = new KeyEntry(890003313, 9);

    public readonly KeyEntry Entry056 = new KeyEntry(435888225, 9);

    public readonly KeyEntry Entry057 = new KeyEntry(1015312970, 0);

    public readonly KeyEntry Entry058 = new KeyEntry(-1558507973, 9);

    public readonly KeyEntry Entry059 = new KeyEntry(12611903, 0);

    public readonly KeyEntry Entry060 = new KeyEntry(-241805403, 10);

    public readonly KeyEntry Entry061 = new KeyEntry(-1116367432, 9);

    public readonly KeyEntry Entry062 = new KeyEntry(-1121292730, 2);

    public readonly KeyEntry Entry063 = new KeyEntry(-768269389, 9);

    public readonly KeyEntry Entry064 = new KeyEntry(-1383305390, 9);

    public readonly KeyEntry Entry065 = new KeyEntry(2109574077, 9);

    public readonly KeyEntry Entry066 = new KeyEntry(374430994, 9);

    public readonly KeyEntry Entry067 = new KeyEntry(-251942855, 9);

    public readonly KeyEntry Entry068 = new KeyEntry(636076986, 9);

    public readonly KeyEntry Entry069 = new KeyEntry(1048232025, 9);

    public readonly KeyEntry Entry070 = new KeyEntry(597187507, 9);

    public readonly KeyEntry Entry071 = new KeyEntry(986977792, 9);

    public readonly KeyEntry Entry072 = new KeyEntry(1987069988, 4);

    public readonly KeyEntry Entry073 = new KeyEntry(1534302681, 0);

    public readonly KeyEntry Entry074 = new KeyEntry(964746062, 9);

    public readonly KeyEntry Entry075 = new KeyEntry(-929832738, 4);

    public readonly KeyEntry Entry076 = new KeyEntry(-1909287232, 9);

    public readonly KeyEntry Entry077 = new KeyEntry(753031141, 10);

    public readonly KeyEntry Entry078 = new KeyEntry(-1278285634, 9);

    public readonly KeyEntry Entry079 = new KeyEntry(768800335, 10);

    public readonly KeyEntry Entry080 = new KeyEntry(-1227832165, 9);

    public readonly KeyEntry Entry081 = new KeyEntry(1302907916, 9);

    public readonly KeyEntry Entry082 = new KeyEntry(-1954038780, 9);

    public readonly KeyEntry Entry083 = new KeyEntry(2065601023, 9);

    public readonly KeyEntry Entry084 = new KeyEntry(455699096, 9);

    public readonly KeyEntry Entry085 = new KeyEntry(-1662696932, 9);

    public readonly KeyEntry Entry086 = new KeyEntry(1090539898, 9);

    public readonly KeyEntry Entry087 = new KeyEntry(-1690377293, 9);

    public readonly KeyEntry Entry088 = new KeyEntry(-1935904498, 9);

    public readonly KeyEntry Entry089 = new KeyEntry(-2050426094, 9);

    public readonly KeyEntry Entry090 = new KeyEntry(-1265651192, 9);

    public readonly KeyEntry Entry091 = new KeyEntry(1154683821, 9);

    public readonly KeyEntry Entry092 = new KeyEntry(1044785969, 9);

    public readonly KeyEntry Entry093 = new KeyEntry(183294178, 10);

    public readonly KeyEntry Entry094 = new KeyEntry(142885528, 9);

    public readonly KeyEntry Entry095 = new KeyEntry(-1222933710, 9);

    public readonly KeyEntry Entry096 = new KeyEntry(425280302, 0);

    public readonly KeyEntry Entry097 = new KeyEntry(1037323936, 9);

    public readonly KeyEntry Entry098 = new KeyEntry(1187093131, 9);

    public readonly KeyEntry Entry099 = new KeyEntry(-105030510, 9);

    public readonly KeyEntry Entry100 = new KeyEntry(77766076, 10);

    public readonly KeyEntry Entry101 = new KeyEntry(1407850834, 9);

    public readonly KeyEntry Entry102 = new KeyEntry(-1604709681, 10);

    public readonly KeyEntry Entry103 = new KeyEntry(1302523842, 0);

    public readonly KeyEntry Entry104 = new KeyEntry(1094383065, 9);

    public readonly KeyEntry Entry105 = new KeyEntry(-1412093263, 9);

    public readonly KeyEntry Entry106 = new KeyEntry(1839513336, 4);

    public readonly KeyEntry Entry107 = new KeyEntry(1942760585, 9);

    public readonly KeyEntry Entry108 = new KeyEntry(-488574571, 9);

    public readonly KeyEntry Entry109 = new KeyEntry(-156727080, 9);

    public readonly KeyEntry Entry110 = new KeyEntry(167457812, 9);

    public readonly KeyEntry Entry111 = new KeyEntry(1835533789, 9);

    public readonly KeyEntry Entry112 = new KeyEntry(-54602949, 9);

    public readonly KeyEntry Entry113 = new KeyEntry(-1024639092, 9);

    public readonly KeyEntry Entry114 = new KeyEntry(-1417106849, 9);

    public readonly KeyEntry Entry115 = new KeyEntry(-116090625, 0);

    public readonly KeyEntry Entry116 = new KeyEntry(-190019139, 9);

    public readonly KeyEntry Entry117 = new KeyEntry(193313026, 10);

    public readonly KeyEntry Entry118 = new KeyEntry(1665688613, 9);

    public readonly KeyEntry Entry119 = new KeyEntry(1428750665, 9);

    public readonly KeyEntry Entry120 = new KeyEntry(1573946156, 9);

    public readonly KeyEntry Entry121 = new KeyEntry(-801770642, 9);

    public readonly KeyEntry Entry122 = new KeyEntry(101331081, 10);

    public readonly KeyEntry Entry123 = new KeyEntry(-483944394, 0);

    public readonly KeyEntry Entry124 = new KeyEntry(1469342896, 9);

    public readonly KeyEntry Entry125 = new KeyEntry(-746989391, 0);

    public readonly KeyEntry Entry126 = new KeyEntry(1556768607, 10);

    public readonly KeyEntry Entry127 = new KeyEntry(1391854755, 0);

    public readonly KeyEntry Entry128 = new KeyEntry(485198002, 9);

    public readonly KeyEntry Entry129 = new KeyEntry(130964585, 9);

    public readonly KeyEntry Entry130 = new KeyEntry(-1442404708, 8);

    public readonly KeyEntry Entry131 = new KeyEntry(-293935757, 9);

    public readonly KeyEntry Entry132 = new KeyEntry(1432629318, 9);

    public readonly KeyEntry Entry133 = new KeyEntry(-1685294416, 0);

    public readonly KeyEntry Entry134 = new KeyEntry(1534448128, 9);

    public readonly KeyEntry Entry135 = new KeyEntry(1853325453, 0);

    public readonly KeyEntry Entry136 = new KeyEntry(-1983119728, 10);

    public readonly KeyEntry Entry137 = new KeyEntry(-207800588, 10);

    public readonly KeyEntry Entry138 = new KeyEntry(164998342, 4);

    public readonly KeyEntry Entry139 = new KeyEntry(-14222299, 0);

    public readonly KeyEntry Entry140 = new KeyEntry(1243382409, 9);

    public readonly KeyEntry Entry141 = new KeyEntry(-459405157, 5);

    public readonly KeyEntry Entry142 = new KeyEntry(1368202431, 9);

    public readonly KeyEntry Entry143 = new KeyEntry(-1419356675, 9);

    public readonly KeyEntry Entry144 = new KeyEntry(-1052961277, 9);

    public readonly KeyEntry Entry145 = new KeyEntry(-792779981, 9);

    public readonly KeyEntry Entry146 = new KeyEntry(1249851815, 9);

    public readonly KeyEntry Entry147 = new KeyEntry(1797163328, 9);

    public readonly KeyEntry Entry148 = new KeyEntry(-443458709, 9);

    public readonly KeyEntry Entry149 = new KeyEntry(2069655013, 9);

    public readonly KeyEntry Entry150 = new KeyEntry(369626745, 9);

    public readonly KeyEntry Entry151 = new KeyEntry(-1100248635, 9);

    public readonly KeyEntry Entry152 = new KeyEntry(-1738039284, 9);

    public readonly KeyEntry Entry153 = new KeyEntry(683513494, 9);

    public readonly KeyEntry Entry154 = new KeyEntry(-1506887270, 0);

    public readonly KeyEntry Entry155 = new KeyEntry(-108711163, 9);

    public readonly KeyEntry Entry156 = new KeyEntry(-2060120884, 9);

    public readonly KeyEntry Entry157 = new KeyEntry(1215012178, 9);

    public readonly KeyEntry Entry158 = new KeyEntry(310065339, 9);

    public readonly KeyEntry Entry159 = new KeyEntry(569784501, 9);

    public readonly KeyEntry Entry160 = new KeyEntry(310139707, 9);

    public readonly KeyEntry Entry161 = new KeyEntry(1147382816, 9);

    public readonly KeyEntry Entry162 = new KeyEntry(-248833294, 9);

    public readonly KeyEntry Entry163 = new KeyEntry(25182282, 9);

    public readonly KeyEntry Entry164 = new KeyEntry(1362073719, 9);

    public readonly KeyEntry Entry165 = new KeyEntry(-1781196987, 9);

    public readonly KeyEntry Entry166 = new KeyEntry(-800297225, 9);

    public readonly KeyEntry Entry167 = new KeyEntry(-1253972327, 9);

    public readonly KeyEntry Entry168 = new KeyEntry(-1515830099, 1);

    public readonly KeyEntry Entry169 = new KeyEntry(-1562697861, 9);

    public readonly KeyEntry Entry170 = new KeyEntry(-2001808290, 9);

    public readonly KeyEntry Entry171 = new KeyEntry(-253049396, 3);

    public readonly KeyEntry Entry172 = new KeyEntry(-661060284, 0);

    public readonly KeyEntry Entry173 = new KeyEntry(-956668036, 12);

    public readonly KeyEntry Entry174 = new KeyEntry(1316695277, 9);

    public readonly KeyEntry Entry175 = new KeyEntry(480630659, 9);

    private bool flag;

    public readonly KeyEntry Entry176 = new KeyEntry(-1169022044, 9);

    public readonly KeyEntry Entry177 = new KeyEntry(1484138446, 9);

    public readonly KeyEntry Entry178 = new KeyEntry(-1917492077, 2);

    public readonly KeyEntry Entry179 = new KeyEntry(1307476368, 9);

    public readonly KeyEntry Entry180 = new KeyEntry(-1426664285, 9);

    public readonly KeyEntry Entry181 = new KeyEntry(-1131149087, 9);

    public readonly KeyEntry Entry182 = new KeyEntry(358773150, 9);

    public readonly KeyEntry Entry183 = new KeyEntry(783764258, 9);

    public readonly KeyEntry Entry184 = new KeyEntry(2106091415, 4);

    public readonly KeyEntry Entry185 = new KeyEntry(875102417, 0);

    public readonly KeyEntry Entry186 = new KeyEntry(-621872238, 9);

    public readonly KeyEntry Entry187 = new KeyEntry(-682509315, 9);

    public readonly KeyEntry Entry188 = new KeyEntry(1816376121, 9);

    public readonly KeyEntry Entry189 = new KeyEntry(-377952988, 0);

    public readonly KeyEntry Entry190 = new KeyEntry(-231269195, 0);

    public readonly KeyEntry Entry191 = new KeyEntry(-1412704514, 9);

    public readonly KeyEntry Entry192 = new KeyEntry(836215434, 10);

    public readonly KeyEntry Entry193 = new KeyEntry(-1533509116, 0);

    public readonly KeyEntry Entry194 = new KeyEntry(2007050310, 9);

    public readonly KeyEntry Entry195 = new KeyEntry(1424655104, 0);

    public readonly KeyEntry Entry196 = new KeyEntry(102038390, 0);

    public readonly KeyEntry Entry197 = new KeyEntry(1511786325, 9);

    public readonly KeyEntry Entry198 = new KeyEntry(-1963412753, 9);

    public readonly KeyEntry Entry199 = new KeyEntry(-24904857, 9);

    public readonly KeyEntry Entry200 = new KeyEntry(14518774, 0);

    public readonly KeyEntry Entry201 = new KeyEntry(500440352, 9);

    public readonly KeyEntry Entry202 = new KeyEntry(1161211951, 9);

    public readonly KeyEntry Entry203 = new KeyEntry(-1806730919, 9);

    public readonly KeyEntry Entry204 = new KeyEntry(321093631, 9);

    public readonly KeyEntry Entry205 = new KeyEntry(1405656747, 2);

    public readonly KeyEntry Entry206 = new KeyEntry(1601302045, 9);

    public readonly KeyEntry Entry207 = new KeyEntry(-677748069, 9);

    public readonly KeyEntry Entry208 = new KeyEntry(2119836071, 2);

    public readonly KeyEntry Entry209 = new KeyEntry(-1151586817, 9);

    public readonly KeyEntry Entry210 = new KeyEntry(1858521373, 0);

    public readonly KeyEntry Entry211 = new KeyEntry(1859735157, 9);

    public readonly KeyEntry Entry212 = new KeyEntry(-1782813474, 9);

    public readonly KeyEntry Entry213 = new KeyEntry(-2027863419, 9);

    public readonly KeyEntry Entry214 = new KeyEntry(1239976275, 9);

    public readonly KeyEntry Entry215 = new KeyEntry(-1754840031, 9);

    public bool GetFlag()
    {
        return flag;
    }

    public void SetFlag(bool value)
    {
        flag = value;
    }
}
