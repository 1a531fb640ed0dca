/*
 * Entity with the same columns as Project plus four nullable material id columns, exposed through
 * its own Projects set. Every Nullable member can be null and must be checked before use. The
 * extra ids carry no navigation, so any material lookup goes through the Material or Materials
 * sets by id.
 */
namespace RhinoPersonObject
{
    using System;
    
    public partial class Projects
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
        public Nullable<int> Material_ID { get; set; }
        public Nullable<int> Material1_ID { get; set; }
        public Nullable<int> Material_ID1 { get; set; }
        public Nullable<int> Material_ID2 { get; set; }
    }
}
