/*
 * Holds the RTL table's info line and its value-to-limit map.
 */
using System;
using System.Collections.Generic;

namespace Remote_Plugin
{
    public class RtlTabelle
    {
        public Dictionary<Double,Double> Tabelle = new Dictionary<double, double>();
        public String Info = "";
    }
}
