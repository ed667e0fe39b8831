/*
 * Describes one server option: its text value, its type, its restriction and whether it is the
 * initial value.
 */
using System;
using Cryptshare.API;

namespace com.milato.cs4outlook.models.main.dataobjects
{
    public class ServerOptionValue
    {
        public bool IsInitialValue { get; set; }
        public AddonOptionRestriction Restriction { get; set; }
        public AddonOptionType Type { get; set; }
        public string Value { get; set; }
    }
}
