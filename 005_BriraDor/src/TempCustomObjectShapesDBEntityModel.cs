/*
 * Plain data class describing a custom object shape by code, name, comments, two image names and
 * flags.
 */
#pragma warning disable 1591

namespace BriraDor
{
    public partial class TempCustomObjectShapes
    {
        public int CustomObjectShapeId { get; set; }
        public string CustomObjectShapeCode { get; set; }
        public string CustomObjectShapeName { get; set; }
        public string Comments { get; set; }
        public string CustomAvailableObjectShapeImageName { get; set; }
        public string CustomParkedObjectShapeImageName { get; set; }
        public bool CustomObjectIsTable { get; set; }
        /// <summary>
        /// IsActive and IsDeleted are separate flags, and nothing here stops both being true at
        /// once.
        /// </summary>
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }

#pragma warning restore 1591
}
