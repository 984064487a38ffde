/*
 * Describes a shape by code and name, with separate image names for its available and parked
 * states and a flag marking it as a table.
 */
namespace BriraDor
{
    public class CustomObjectShapes
    {
        public int CustomObjectShapeId { get; set; }
        public string CustomObjectShapeCode { get; set; }
        public string CustomObjectShapeName { get; set; }
        public string Comments { get; set; }
        public string CustomAvailableObjectShapeImageName { get; set; }
        public string CustomParkedObjectShapeImageName { get; set; }
        public bool CustomObjectIsTable { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
