/*
 * Plain data record for a plugin version: version number, info text and ID.
 */
using System;

namespace RhinoPersonObject
{
    public class Version
    {
        public string Plugin { get; set; }
        public string Number { get; set; }
        public string Info { get; set; }
        public int ID { get; set; }
    }
}
