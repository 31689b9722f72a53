using System;
using System.Collections.Generic;
using UnityEngine;

namespace HyperCasual.Consent
{
    /// <summary>
    /// EEA (GDPR) 
    /// </summary>
    public static class SensitiveResion
    {
        /// <summary>
        /// Two-letter uppercase country codes. The set uses the default case-sensitive string
        /// comparer, so lookups must use the same uppercase form. A code listed twice is stored
        /// once.
        /// </summary>
        private static readonly HashSet<string> SensitiveRegions = new HashSet<string>()
        {
            "AT", //Austria
            "BE", //Belgium
            "BG", //Bulgaria
            "HR", //Croatia
            "CY", //Cyprus
            "CZ", //Czech Republic
            "DK", //Denmark
            "EE", //Estonia
            "FI", //Finland
            "FR", //France
            "DE", //Germany
            "GR", //Greece
            "HU", //Hungary
            "IE", //Ireland
            "IT", //Italy
            "LV", //Latvia
            "LT", //Lithuania
            "LU", //Luxembourg
            "MT", //Malta
            "NL", //Netherlands
            "PL", //Poland
            "PT", //Portugal
            "RO", //Romania
            "SK", //Slovakia
            "SI", //Slovenia
            "ES", //Spain
            "SE", //Sweden
            "GB", //Great Britain
            "GF", //French Guiana
            "GP", //Guadeloupe
            "MQ", //Martinique
            "ME", //Montenegro
            "YT", //Mayotte
            "RE", //Reunion
            "MF", //Saint Martin (French)
            "GI", //Gibraltar
            "AX", //Aland Islands
            "PM", //Saint Pierre and Miquelon
            "GL", //Greenland
            "BL", //Saint Barthelemy
            "SX", //Sint Maarten
            "AW", //Aruba
            "CW", //Curacao
            "WF", //Wallis and Futuna
            "PF", //French Polynesia
            "NC", //New Caledonia
            "TF", //French Southern Terrritories
            "AI", //Anguilla
            "BM", //Bermuda
            "IO", //British Indian Ocean Territory
            "VG", //British Virgin Islands 
            "KY", //Cayman Islands
            "FK", //Falkland Islands
            "MS", //Montserrat
            "PN", //Pitcairn
            "SH", //Saint Helena
            "GS", //South Georgia and the South Sandwich Islands
            "TC", //Turks and Caicos Islands 
            "AD", //Andorra
            "LI", //Liechtenstein
            "MC", //Monaco
            "SM", //San Marino
            "VA", //Vatican City State
            "JE", //Jersey
            "GG", //Guernsey
            "GI", //Gibraltar
            "NO", //Norway
            "IS", //Iceland
            "CH"  //Switzerland
        };

        /// <summary>
        /// Any region not in the set, null included, returns false, and consent is then treated as
        /// not required.
        /// </summary>
        public static bool IsInSensitiveRegion()
        {
            string country = PreciseLocale.GetRegion();
            return SensitiveRegions.Contains(country);
        }
    }
}
