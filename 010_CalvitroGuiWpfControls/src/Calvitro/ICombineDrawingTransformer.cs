using System.Windows.Media;

namespace Calvitro
{
    /// <summary>
    /// Makes the transformer that places a second drawing onto a first.
    /// </summary>
    public interface ICombineDrawingTransformerFactory
    {
        ICombineDrawingTransformer CreateTransformer(Drawing drawing1, Drawing drawing2);
    }

    public interface ICombineDrawingTransformer
    {
        ICombineDrawingTransformations CreateTransforms();
    }

    /// <summary>
    /// Transform1 applies to the first drawing, Transform2 to the second.
    /// </summary>
    public interface ICombineDrawingTransformations
    {
        Transform Transform1 { get; }

        Transform Transform2 { get; }
    }
}
