/*
 * Entity holding one project row: its name, server and shipyard ids, and dimensions such as
 * Length, Beam and Draught. Nullable columns may hold no value and must be checked before use.
 * Material columns are bare ids with no navigation to Material.
 */
namespace RhinoPersonObject
{
    using System;
    
    public partial class Project
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ServerID { get; set; }
        public int ShipyardID { get; set; }
        public Nullable<double> Length { get; set; }
        public Nullable<double> Beam { get; set; }
        public Nullable<double> Draught { get; set; }
        public Nullable<int> Mastori { get; set; }
        public Nullable<int> BlockCount { get; set; }
        public Nullable<int> FrameSpacing { get; set; }
        public Nullable<int> DeckNumber { get; set; }
        public string YachtType { get; set; }
        public string HullType { get; set; }
        public Nullable<int> MaxPassengers { get; set; }
        public Nullable<int> MaxCrew { get; set; }
        public Nullable<int> HullMaterialID { get; set; }
        public Nullable<int> SSMaterialID { get; set; }
        public string UiName { get; set; }
    }
}
