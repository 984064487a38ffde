/*
 * Carries one custom object shape: its id, code, name and comments, an image name and URL for both
 * the available and the parked state, a flag telling tables from other objects, and active and
 * deleted flags.
 */
namespace TelreVo.DTO
{
    public class CustomObjectShapeDTO
    {
        public int customObjectShapeId { get; set; }
        public string customObjectShapeCode { get; set; }
        public string customObjectShapeName { get; set; }
        public string comments { get; set; }
        public string customAvailableObjectShapeImageName { get; set; }
        public string customAvailableObjectShapeImageUrl { get; set; }
        public string customParkedObjectShapeImageName { get; set; }
        public string customParkedObjectShapeImageUrl { get; set; }
        public bool customObjectIsTable { get; set; }
        public bool isActive { get; set; }
        public bool isDeleted { get; set; }
    }
}
