/*
 * Holds one settable timestamp, LastResponded, and nothing else.
 */
using System;

namespace Solvalix.Gemini.Breeze
{
    public class BreezeData
    {
        public DateTime LastResponded { get; set; }
    }
}
