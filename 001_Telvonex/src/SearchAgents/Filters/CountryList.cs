/*
 * Builds the list of countries that filters can offer by parsing a JSON array that is embedded in
 * the source as a string. GetList asks GetJson for the text and hands it to Json.NET. Each element
 * of the array is an object with a "Code" key and a "Name" key. There is no cache, so every call
 * parses the text again and returns a new list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Static helpers only: the class holds no state, so callers share nothing between calls and
    /// can sort, filter or change the returned list without affecting any later caller.
    /// </summary>
    public class CountryList
    {
        /// <summary>
        /// Parses on every call, so the cost of reading the whole array is paid each time; a caller
        /// that needs the list often can keep the result itself. The returned list keeps the order
        /// of the elements in the string.
        /// </summary>
        public static List<Country> GetList()
        {
            // Json.NET fills each Country by matching the JSON keys "Code" and "Name" to members
            // of the same name, and by default it ignores keys with no matching member. Invalid
            // JSON in the text is found only when this line runs, not at compile time, and then
            // DeserializeObject throws instead of returning a partial list.
            return JsonConvert.DeserializeObject<List<Country>>(GetJson());
        }

        /// <summary>
        /// Kept separate from GetList so the raw text can be edited without touching the parsing
        /// call.
        /// </summary>
        private static string GetJson()
        {
            // This is a verbatim string, so every JSON quote is written doubled: "" becomes a
            // single " in the value, and one lone quote would end the C# string and stop the
            // build. The leading newline and the indentation are plain JSON whitespace and do not
            // affect parsing. Names with accented letters, such as Åland Islands or Curaçao, come
            // through correctly only if the source file is saved in an encoding the compiler reads
            // as intended. Objects must be separated by commas, and each one needs both keys to
            // yield a complete Country.
            return @"
[
 {
   ""Code"": ""ABW"",
   ""Name"": ""Aruba""
 },
 {
   ""Code"": ""AFG"",
   ""Name"": ""Afghanistan""
 },
 {
   ""Code"": ""AGO"",
   ""Name"": ""Angola""
 },
 {
   ""Code"": ""AIA"",
   ""Name"": ""Anguilla""
 },
 {
   ""Code"": ""ALA"",
   ""Name"": ""Åland Islands""
 },
 {
   ""Code"": ""ALB"",
   ""Name"": ""Albania""
 },
 {
   ""Code"": ""AND"",
   ""Name"": ""Andorra""
 },
 {
   ""Code"": ""ARE"",
   ""Name"": ""United Arab Emirates""
 },
 {
   ""Code"": ""ARG"",
   ""Name"": ""Argentina""
 },
 {
   ""Code"": ""ARM"",
   ""Name"": ""Armenia""
 },
 {
   ""Code"": ""ASM"",
   ""Name"": ""American Samoa""
 },
 {
   ""Code"": ""ATA"",
   ""Name"": ""Antarctica""
 },
 {
   ""Code"": ""ATF"",
   ""Name"": ""French Southern Territories""
 },
 {
   ""Code"": ""ATG"",
   ""Name"": ""Antigua and Barbuda""
 },
 {
   ""Code"": ""AUS"",
   ""Name"": ""Australia""
 },
 {
   ""Code"": ""AUT"",
   ""Name"": ""Austria""
 },
 {
   ""Code"": ""AZE"",
   ""Name"": ""Azerbaijan""
 },
 {
   ""Code"": ""BDI"",
   ""Name"": ""Burundi""
 },
 {
   ""Code"": ""BEL"",
   ""Name"": ""Belgium""
 },
 {
   ""Code"": ""BEN"",
   ""Name"": ""Benin""
 },
 {
   ""Code"": ""BES"",
   ""Name"": ""Bonaire""
 },
 {
   ""Code"": ""BFA"",
   ""Name"": ""Burkina Faso""
 },
 {
   ""Code"": ""BGD"",
   ""Name"": ""Bangladesh""
 },
 {
   ""Code"": ""BGR"",
   ""Name"": ""Bulgaria""
 },
 {
   ""Code"": ""BHR"",
   ""Name"": ""Bahrain""
 },
 {
   ""Code"": ""BHS"",
   ""Name"": ""Bahamas""
 },
 {
   ""Code"": ""BIH"",
   ""Name"": ""Bosnia""
 },
 {
   ""Code"": ""BLM"",
   ""Name"": ""Saint Barthélemy""
 },
 {
   ""Code"": ""BLR"",
   ""Name"": ""Belarus""
 },
 {
   ""Code"": ""BLZ"",
   ""Name"": ""Belize""
 },
 {
   ""Code"": ""BMU"",
   ""Name"": ""Bermuda""
 },
 {
   ""Code"": ""BOL"",
   ""Name"": ""Bolivia""
 },
 {
   ""Code"": ""BRA"",
   ""Name"": ""Brazil""
 },
 {
   ""Code"": ""BRB"",
   ""Name"": ""Barbados""
 },
 {
   ""Code"": ""BRN"",
   ""Name"": ""Brunei""
 },
 {
   ""Code"": ""BTN"",
   ""Name"": ""Bhutan""
 },
 {
   ""Code"": ""BVT"",
   ""Name"": ""Bouvet Island""
 },
 {
   ""Code"": ""BWA"",
   ""Name"": ""Botswana""
 },
 {
   ""Code"": ""CAF"",
   ""Name"": ""Central African Republic""
 },
 {
   ""Code"": ""CAN"",
   ""Name"": ""Canada""
 },
 {
   ""Code"": ""CCK"",
   ""Name"": ""Cocos Islands""
 },
 {
   ""Code"": ""CHE"",
   ""Name"": ""Switzerland""
 },
 {
   ""Code"": ""CHL"",
   ""Name"": ""Chile""
 },
 {
   ""Code"": ""CHN"",
   ""Name"": ""China""
 },
 {
   ""Code"": ""CIV"",
   ""Name"": ""Côte d'Ivoire""
 },
 {
   ""Code"": ""CMR"",
   ""Name"": ""Cameroon""
 },
 {
   ""Code"": ""COD"",
   ""Name"": ""Congo, Democratic Republic of the""
 },
 {
   ""Code"": ""COG"",
   ""Name"": ""Congo""
 },
 {
   ""Code"": ""COK"",
   ""Name"": ""Cook Islands""
 },
 {
   ""Code"": ""COL"",
   ""Name"": ""Colombia""
 },
 {
   ""Code"": ""COM"",
   ""Name"": ""Comoros""
 },
 {
   ""Code"": ""CPV"",
   ""Name"": ""Cape Verde""
 },
 {
   ""Code"": ""CRI"",
   ""Name"": ""Costa Rica""
 },
 {
   ""Code"": ""CUB"",
   ""Name"": ""Cuba""
 },
 {
   ""Code"": ""CUW"",
   ""Name"": ""Curaçao""
 },
 {
   ""Code"": ""CXR"",
   ""Name"": ""Christmas Island""
 },
 {
   ""Code"": ""CYM"",
   ""Name"": ""Cayman Islands""
 },
 {
   ""Code"": ""CYP"",
   ""Name"": ""Cyprus""
 },
 {
   ""Code"": ""CZE"",
   ""Name"": ""Czech Republic""
 },
 {
   ""Code"": ""DEU"",
   ""Name"": ""Germany""
 },
 {
   ""Code"": ""DJI"",
   ""Name"": ""Djibouti""
 },
 {
   ""Code"": ""DMA"",
   ""Name"": ""Dominica""
 },
 {
   ""Code"": ""DNK"",
   ""Name"": ""Denmark""
 },
 {
   ""Code"": ""DOM"",
   ""Name"": ""Dominican Republic""
 },
 {
   ""Code"": ""DZA"",
   ""Name"": ""Algeria""
 },
 {
   ""Code"": ""ECU"",
   ""Name"": ""Ecuador""
 },
 {
   ""Code"": ""EGY"",
   ""Name"": ""Egypt""
 },
 {
   ""Code"": ""ERI"",
   ""Name"": ""Eritrea""
 },
 {
   ""Code"": ""ESH"",
   ""Name"": ""Western Sahara""
 },
 {
   ""Code"": ""ESP"",
   ""Name"": ""Spain""
 },
 {
   ""Code"": ""EST"",
   ""Name"": ""Estonia""
 },
 {
   ""Code"": ""ETH"",
   ""Name"": ""Ethiopia""
 },
 {
   ""Code"": ""FIN"",
   ""Name"": ""Finland""
 },
 {
   ""Code"": ""FJI"",
   ""Name"": ""Fiji""
 },
 {
   ""Code"": ""FLK"",
   ""Name"": ""Falkland Islands""
 },
 {
   ""Code"": ""FRA"",
   ""Name"": ""France""
 },
 {
   ""Code"": ""FRO"",
   ""Name"": ""Faroe Islands""
 },
 {
   ""Code"": ""FSM"",
   ""Name"": ""Micronesia (Federated States of)""
 },
 {
   ""Code"": ""GAB"",
   ""Name"": ""Gabon""
 },
 {
   ""Code"": ""GBR"",
   ""Name"": ""Great Britain""
 },
 {
   ""Code"": ""GEO"",
   ""Name"": ""Georgia""
 },
 {
   ""Code"": ""GGY"",
   ""Name"": ""Guernsey""
 },
 {
   ""Code"": ""GHA"",
   ""Name"": ""Ghana""
 },
 {
   ""Code"": ""GIB"",
   ""Name"": ""Gibraltar""
 },
 {
   ""Code"": ""GIN"",
   ""Name"": ""Guinea""
 },
 {
   ""Code"": ""GLP"",
   ""Name"": ""Guadeloupe""
 },
 {
   ""Code"": ""GMB"",
   ""Name"": ""Gambia""
 },
 {
   ""Code"": ""GNB"",
   ""Name"": ""Guinea Bissau""
 },
 {
   ""Code"": ""GNQ"",
   ""Name"": ""Equatorial Guinea""
 },
 {
   ""Code"": ""GRC"",
   ""Name"": ""Greece""
 },
 {
   ""Code"": ""GRD"",
   ""Name"": ""Grenada""
 },
 {
   ""Code"": ""GRL"",
   ""Name"": ""Greenland""
 },
 {
   ""Code"": ""GTM"",
   ""Name"": ""Guatemala""
 },
 {
   ""Code"": ""GUF"",
   ""Name"": ""French Guiana""
 },
 {
   ""Code"": ""GUM"",
   ""Name"": ""Guam""
 },
 {
   ""Code"": ""GUY"",
   ""Name"": ""Guyana""
 },
 {
   ""Code"": ""HKG"",
   ""Name"": ""Hong Kong""
 },
 {
   ""Code"": ""HMD"",
   ""Name"": ""Heard Island and McDonald Islands""
 },
 {
   ""Code"": ""HND"",
   ""Name"": ""Honduras""
 },
 {
   ""Code"": ""HRV"",
   ""Name"": ""Croatia""
 },
 {
   ""Code"": ""HTI"",
   ""Name"": ""Haiti""
 },
 {
   ""Code"": ""HUN"",
   ""Name"": ""Hungary""
 },
 {
   ""Code"": ""IDN"",
   ""Name"": ""Indonesia""
 },
 {
   ""Code"": ""IMN"",
   ""Name"": ""Isle of Man""
 },
 {
   ""Code"": ""IND"",
   ""Name"": ""India""
 },
 {
   ""Code"": ""IOT"",
   ""Name"": ""British Indian Ocean Territory""
 },
 {
   ""Code"": ""IRL"",
   ""Name"": ""Ireland""
 },
 {
   ""Code"": ""IRN"",
   ""Name"": ""Iran""
 },
 {
   ""Code"": ""IRQ"",
   ""Name"": ""Iraq""
 },
 {
   ""Code"": ""ISL"",
   ""Name"": ""Iceland""
 },
 {
   ""Code"": ""ISR"",
   ""Name"": ""Israel""
 },
 {
   ""Code"": ""ITA"",
   ""Name"": ""Italy""
 },
 {
   ""Code"": ""JAM"",
   ""Name"": ""Jamaica""
 },
 {
   ""Code"": ""JEY"",
   ""Name"": ""Jersey""
 },
 {
   ""Code"": ""JOR"",
   ""Name"": ""Jordan""
 },
 {
   ""Code"": ""JPN"",
   ""Name"": ""Japan""
 },
 {
   ""Code"": ""KAZ"",
   ""Name"": ""Kazakhstan""
 },
 {
   ""Code"": ""KEN"",
   ""Name"": ""Kenya""
 },
 {
   ""Code"": ""KGZ"",
   ""Name"": ""Kyrgyzstan""
 },
 {
   ""Code"": ""KHM"",
   ""Name"": ""Cambodia""
 },
 {
   ""Code"": ""KIR"",
   ""Name"": ""Kiribati""
 },
 {
   ""Code"": ""KNA"",
   ""Name"": ""Saint Kitts and Nevis""
 },
 {
   ""Code"": ""KOR"",
   ""Name"": ""South Korea""
 },
 {
   ""Code"": ""KWT"",
   ""Name"": ""Kuwait""
 },
 {
   ""Code"": ""LAO"",
   ""Name"": ""Lao People's Democratic Republic""
 },
 {
   ""Code"": ""LBN"",
   ""Name"": ""Lebanon""
 },
 {
   ""Code"": ""LBR"",
   ""Name"": ""Liberia""
 },
 {
   ""Code"": ""LBY"",
   ""Name"": ""Libya""
 },
 {
   ""Code"": ""LCA"",
   ""Name"": ""Saint Lucia""
 },
 {
   ""Code"": ""LIE"",
   ""Name"": ""Liechtenstein""
 },
 {
   ""Code"": ""LKA"",
   ""Name"": ""Sri Lanka""
 },
 {
   ""Code"": ""LSO"",
   ""Name"": ""Lesotho""
 },
 {
   ""Code"": ""LTU"",
   ""Name"": ""Lithuania""
 },
 {
   ""Code"": ""LUX"",
   ""Name"": ""Luxembourg""
 },
 {
   ""Code"": ""LVA"",
   ""Name"": ""Latvia""
 },
 {
   ""Code"": ""MAC"",
   ""Name"": ""Macao""
 },
 {
   ""Code"": ""MAF"",
   ""Name"": ""Saint Martin (French part)""
 },
 {
   ""Code"": ""MAR"",
   ""Name"": ""Morocco""
 },
 {
   ""Code"": ""MCO"",
   ""Name"": ""Monaco""
 },
 {
   ""Code"": ""MDA"",
   ""Name"": ""Moldova, Republic of""
 },
 {
   ""Code"": ""MDG"",
   ""Name"": ""Madagascar""
 },
 {
   ""Code"": ""MDV"",
   ""Name"": ""Maldives""
 },
 {
   ""Code"": ""MEX"",
   ""Name"": ""Mexico""
 },
 {
   ""Code"": ""MHL"",
   ""Name"": ""Marshall Islands""
 },
 {
   ""Code"": ""MKD"",
   ""Name"": ""Macedonia""
 },
 {
   ""Code"": ""MLI"",
   ""Name"": ""Mali""
 },
 {
   ""Code"": ""MLT"",
   ""Name"": ""Malta""
 },
 {
   ""Code"": ""MMR"",
   ""Name"": ""Myanmar""
 },
 {
   ""Code"": ""MNE"",
   ""Name"": ""Montenegro""
 },
 {
   ""Code"": ""MNG"",
   ""Name"": ""Mongolia""
 },
 {
   ""Code"": ""MNP"",
   ""Name"": ""Northern Mariana Islands""
 },
 {
   ""Code"": ""MOZ"",
   ""Name"": ""Mozambique""
 },
 {
   ""Code"": ""MRT"",
   ""Name"": ""Mauritania""
 },
 {
   ""Code"": ""MSR"",
   ""Name"": ""Montserrat""
 },
 {
   ""Code"": ""MTQ"",
   ""Name"": ""Martinique""
 },
 {
   ""Code"": ""MUS"",
   ""Name"": ""Mauritius""
 },
 {
   ""Code"": ""MWI"",
   ""Name"": ""Malawi""
 },
 {
   ""Code"": ""MYS"",
   ""Name"": ""Malaysia""
 },
 {
   ""Code"": ""MYT"",
   ""Name"": ""Mayotte""
 },
 {
   ""Code"": ""NAM"",
   ""Name"": ""Namibia""
 },
 {
   ""Code"": ""NCL"",
   ""Name"": ""New Caledonia""
 },
 {
   ""Code"": ""NER"",
   ""Name"": ""Niger""
 },
 {
   ""Code"": ""NFK"",
   ""Name"": ""Norfolk Island""
 },
 {
   ""Code"": ""NGA"",
   ""Name"": ""Nigeria""
 },
 {
   ""Code"": ""NIC"",
   ""Name"": ""Nicaragua""
 },
 {
   ""Code"": ""NIU"",
   ""Name"": ""Niue""
 },
 {
   ""Code"": ""NLD"",
   ""Name"": ""Netherlands""
 },
 {
   ""Code"": ""NOR"",
   ""Name"": ""Norway""
 },
 {
   ""Code"": ""NPL"",
   ""Name"": ""Nepal""
 },
 {
   ""Code"": ""NRU"",
   ""Name"": ""Nauru""
 },
 {
   ""Code"": ""NZL"",
   ""Name"": ""New Zealand""
 },
 {
   ""Code"": ""OMN"",
   ""Name"": ""Oman""
 },
 {
   ""Code"": ""PAK"",
   ""Name"": ""Pakistan""
 },
 {
   ""Code"": ""PAN"",
   ""Name"": ""Panama""
 },
 {
   ""Code"": ""PCN"",
   ""Name"": ""Pitcairn Island""
 },
 {
   ""Code"": ""PER"",
   ""Name"": ""Peru""
 },
 {
   ""Code"": ""PHL"",
   ""Name"": ""Philippines""
 },
 {
   ""Code"": ""PLW"",
   ""Name"": ""Palau""
 },
 {
   ""Code"": ""PNG"",
   ""Name"": ""Papua New Guinea""
 },
 {
   ""Code"": ""POL"",
   ""Name"": ""Poland""
 },
 {
   ""Code"": ""PRI"",
   ""Name"": ""Puerto Rico""
 },
 {
   ""Code"": ""PRK"",
   ""Name"": ""North Korea""
 },
 {
   ""Code"": ""PRT"",
   ""Name"": ""Portugal""
 },
 {
   ""Code"": ""PRY"",
   ""Name"": ""Paraguay""
 },
 {
   ""Code"": ""PSE"",
   ""Name"": ""Palestinia""
 },
 {
   ""Code"": ""PYF"",
   ""Name"": ""French Polynesia""
 },
 {
   ""Code"": ""QAT"",
   ""Name"": ""Qatar""
 },
 {
   ""Code"": ""REU"",
   ""Name"": ""Reunion Island""
 },
 {
   ""Code"": ""ROU"",
   ""Name"": ""Romania""
 },
 {
   ""Code"": ""RUS"",
   ""Name"": ""Russia""
 },
 {
   ""Code"": ""RWA"",
   ""Name"": ""Rwanda""
 },
 {
   ""Code"": ""SAU"",
   ""Name"": ""Saudi Arabia""
 },
 {
   ""Code"": ""SDN"",
   ""Name"": ""Sudan""
 },
 {
   ""Code"": ""SEN"",
   ""Name"": ""Senegal""
 },
 {
   ""Code"": ""SGP"",
   ""Name"": ""Singapore""
 },
 {
   ""Code"": ""SGS"",
   ""Name"": ""South Georgia and the South Sandwich Islands""
 },
 {
   ""Code"": ""SHN"",
   ""Name"": ""Saint Helena, Ascension and Tristan da Cunha""
 },
 {
   ""Code"": ""SJM"",
   ""Name"": ""Svalbard and Jan Mayen""
 },
 {
   ""Code"": ""SLB"",
   ""Name"": ""Solomon Islands""
 },
 {
   ""Code"": ""SLE"",
   ""Name"": ""Sierra Leone""
 },
 {
   ""Code"": ""SLV"",
   ""Name"": ""El Salvador""
 },
 {
   ""Code"": ""SMR"",
   ""Name"": ""San Marino""
 },
 {
   ""Code"": ""SOM"",
   ""Name"": ""Somalia""
 },
 {
   ""Code"": ""SPM"",
   ""Name"": ""Saint Pierre and Miquelon""
 },
 {
   ""Code"": ""SRB"",
   ""Name"": ""Serbia""
 },
 {
   ""Code"": ""SSD"",
   ""Name"": ""South Sudan""
 },
 {
   ""Code"": ""STP"",
   ""Name"": ""Sao Tome and Principe""
 },
 {
   ""Code"": ""SUR"",
   ""Name"": ""Suriname""
 },
 {
   ""Code"": ""SVK"",
   ""Name"": ""Slovakia""
 },
 {
   ""Code"": ""SVN"",
   ""Name"": ""Slovenia""
 },
 {
   ""Code"": ""SWE"",
   ""Name"": ""Sweden""
 },
 {
   ""Code"": ""SWZ"",
   ""Name"": ""Swaziland""
 },
 {
   ""Code"": ""SXM"",
   ""Name"": ""Sint Maarten (Dutch part)""
 },
 {
   ""Code"": ""SYC"",
   ""Name"": ""Seychelles""
 },
 {
   ""Code"": ""SYR"",
   ""Name"": ""Syrian Arab Republic""
 },
 {
   ""Code"": ""TCA"",
   ""Name"": ""Turks and Caicos Islands""
 },
 {
   ""Code"": ""TCD"",
   ""Name"": ""Chad""
 },
 {
   ""Code"": ""TGO"",
   ""Name"": ""Togo""
 },
 {
   ""Code"": ""THA"",
   ""Name"": ""Thailand""
 },
 {
   ""Code"": ""TJK"",
   ""Name"": ""Tajikistan""
 },
 {
   ""Code"": ""TKL"",
   ""Name"": ""Tokelau""
 },
 {
   ""Code"": ""TKM"",
   ""Name"": ""Turkmenistan""
 },
 {
   ""Code"": ""TLS"",
   ""Name"": ""East Timor""
 },
 {
   ""Code"": ""TON"",
   ""Name"": ""Tonga""
 },
 {
   ""Code"": ""TTO"",
   ""Name"": ""Trinidad and Tobago""
 },
 {
   ""Code"": ""TUN"",
   ""Name"": ""Tunisia""
 },
 {
   ""Code"": ""TUR"",
   ""Name"": ""Turkey""
 },
 {
   ""Code"": ""TUV"",
   ""Name"": ""Tuvalu""
 },
 {
   ""Code"": ""TWN"",
   ""Name"": ""Taiwan, Province of China""
 },
 {
   ""Code"": ""TZA"",
   ""Name"": ""Tanzania""
 },
 {
   ""Code"": ""UGA"",
   ""Name"": ""Uganda""
 },
 {
   ""Code"": ""UKR"",
   ""Name"": ""Ukraine""
 },
 {
   ""Code"": ""UMI"",
   ""Name"": ""United States Minor Outlying Islands""
 },
 {
   ""Code"": ""URY"",
   ""Name"": ""Uruguay""
 },
 {
   ""Code"": ""USA"",
   ""Name"": ""United States""
 },
 {
   ""Code"": ""UZB"",
   ""Name"": ""Uzbekistan""
 },
 {
   ""Code"": ""VAT"",
   ""Name"": ""Vatican""
 },
 {
   ""Code"": ""VCT"",
   ""Name"": ""Saint Vincent and the Grenadines""
 },
 {
   ""Code"": ""VEN"",
   ""Name"": ""Venezuela""
 },
 {
   ""Code"": ""VGB"",
   ""Name"": ""Virgin Islands British""
 },
 {
   ""Code"": ""VIR"",
   ""Name"": ""Virgin Islands USA""
 },
 {
   ""Code"": ""VNM"",
   ""Name"": ""Vietnam""
 },
 {
   ""Code"": ""VUT"",
   ""Name"": ""Vanuatu""
 },
 {
   ""Code"": ""WLF"",
   ""Name"": ""Wallis and Futuna Islands""
 },
 {
   ""Code"": ""WSM"",
   ""Name"": ""Samoa""
 },
 {
   ""Code"": ""YEM"",
   ""Name"": ""Yemen""
 },
 {
   ""Code"": ""ZAF"",
   ""Name"": ""South Africa""
 },
 {
   ""Code"": ""ZMB"",
   ""Name"": ""Zambia""
 },
 {
   ""Code"": ""ZWE"",
   ""Name"": ""Zimbabwe""
 }
]";
        }
    }
}
