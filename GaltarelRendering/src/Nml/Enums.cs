/*
 * Layer and shape kinds that NMLPhaser2 assigns and NRender switches on.
 */
namespace GaltarelRendering.Nml
{
    public class Enums
    {
        public enum LayerType
        {
            Image,
            Text,
            Shape,
        }
        public enum ShapeType
        { 
            Cube,
            Circle
        }
    }
}
