/*
 * Holds a version number and a Unix timestamp, plus a read-only text form of the timestamp for
 * display.
 */
using System;
using System.Xml.Serialization;
using com.milato.cs4outlook.custom;

namespace com.milato.cs4outlook.models
{

    public class LangValuePair
    {
        private long _timeStamp;
        private float _version;

        public LangValuePair() { }

        public LangValuePair(float version, long timeStamp)
        {
            _version = version;
            _timeStamp = timeStamp;
        }

        public long TimeStamp { get => _timeStamp; set => _timeStamp = value; }
        /// <summary>
        /// Recomputed on every read from _timeStamp through TimeHelper and its default ToString.
        /// </summary>
        public string TimeStampDateTime { get => TimeHelper.UnixTimeToDateTime(_timeStamp).ToString(); }

        public float Version { get => _version; set => _version = value; }
    }
}
