/*
 * Builds transform pairs for combining two drawings: Transform1 applies to the first drawing and
 * Transform2 to the second. Callers obtain a factory, call CreateTransformer with both drawings,
 * and then call CreateTransforms. CreateFitQuadrat is the base, and the scale and translation
 * extension methods wrap a factory. Each wrapping transformer asks its inner transformer first,
 * passes Transform1 through unchanged, and appends its own matrix to Transform2. As a result, the
 * outermost wrapper acts last on the second drawing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Calvitro.Gui.Wpf.Controls;

namespace Calvitro
{
    public static class CombineDrawingTransformer
    {
        public static ICombineDrawingTransformerFactory CreateFitQuadrat()
        {
            return new CombineDrawingTransformerFactoryFitQuadrat();
        }

        private class CombineDrawingTransformerFitQuadrat : ICombineDrawingTransformer
        {
            private readonly Drawing m_drawing1;
            private readonly Drawing m_drawing2;

            public CombineDrawingTransformerFitQuadrat(Drawing drawing1, Drawing drawing2)
            {
                m_drawing1 = drawing1;
                m_drawing2 = drawing2;
            }

            public ICombineDrawingTransformations CreateTransforms()
            {
                // Ratio of the larger dimension of each drawing. Example: 200x100 against 50x80
                // gives 200/80 = 2.5. If the second drawing has zero size, double division yields
                // infinity or NaN rather than throwing.
                var factor = Math.Max(m_drawing1.Bounds.Width, m_drawing1.Bounds.Height) / Math.Max(m_drawing2.Bounds.Width, m_drawing2.Bounds.Height);

                // WPF matrices act on row vectors, so `*=` appends a step. This first step moves
                // the second drawing's center to the origin.
                Matrix transform = new Matrix(
                    1.0,
                    0.0,
                    0.0,
                    1.0,
                    -(m_drawing2.Bounds.Left + m_drawing2.Bounds.Width / 2),
                    -(m_drawing2.Bounds.Top + m_drawing2.Bounds.Height / 2)
                    );


                transform *= new Matrix(
                    factor,
                    0.0,
                    0.0,
                    factor,
                    0.0,
                    0.0
                    );

                // Example: second bounds (0,0,50,80) and first bounds (0,0,200,100). The center
                // (25,40) goes to (0,0), then (0,0), then (100,50). The corner (0,0) goes to
                // (-25,-40), then (-62.5,-100), then (37.5,-50).
                transform *= new Matrix(
                    1.0,
                    0.0,
                    0.0,
                    1.0,
                    m_drawing1.Bounds.Left + m_drawing1.Bounds.Width / 2,
                    m_drawing1.Bounds.Top + m_drawing1.Bounds.Height / 2
                    );

                // Transform1 is null, so the first drawing stays untransformed.
                return new CombineDrawingTransformations(null, new MatrixTransform(transform));

            }
        }

        private class CombineDrawingTransformerFactoryFitQuadrat : ICombineDrawingTransformerFactory
        {
            public ICombineDrawingTransformer CreateTransformer(Drawing drawing1, Drawing drawing2)
            {
                return new CombineDrawingTransformerFitQuadrat(drawing1, drawing2);
            }
        }

        /// <summary>
        /// Holds the pair of transforms; either one may be null.
        /// </summary>
        private class CombineDrawingTransformations : ICombineDrawingTransformations
        {
            private readonly Transform m_transform1;
            private readonly Transform m_transform2;

            public CombineDrawingTransformations(Transform transform1, Transform transform2)
            {
                m_transform1 = transform1;
                m_transform2 = transform2;
            }

            public Transform Transform1 { get { return m_transform1; } }

            public Transform Transform2 { get { return m_transform2; } }
        }

        /// <summary>
        /// Without a center, scaling is about (0,0) of the space that Transform2 maps into.
        /// </summary>
        public static ICombineDrawingTransformerFactory WithScaleTransform2(this ICombineDrawingTransformerFactory createTransformer, double scale, Point? center = null)
        {
            return new CombineDrawingTransformerFactoryScaleTransform2(createTransformer, scale, center ?? new Point(0.0, 0.0));
        }

        private class CombineDrawingTransformerFactoryScaleTransform2 : ICombineDrawingTransformerFactory
        {
            private readonly ICombineDrawingTransformerFactory m_createTransformer;
            private readonly Point m_center;
            private readonly double m_scale;

            public CombineDrawingTransformerFactoryScaleTransform2(ICombineDrawingTransformerFactory createTransformer, double scale, Point center)
            {
                m_createTransformer = createTransformer;
                m_scale = scale;
                m_center = center;
            }

            public ICombineDrawingTransformer CreateTransformer(Drawing drawing1, Drawing drawing2)
            {
                // With a null inner factory, the inner transformer is null as well, and only the
                // scale forms Transform2.
                return new CombineDrawingTransformerScaleTransform2(m_createTransformer?.CreateTransformer(drawing1, drawing2), m_scale, m_center);
            }

            private class CombineDrawingTransformerScaleTransform2 : ICombineDrawingTransformer
            {
                private readonly ICombineDrawingTransformer m_transformer;
                private readonly double m_scale;
                private readonly Point m_center;

                public CombineDrawingTransformerScaleTransform2(ICombineDrawingTransformer transformer, double scale, Point center)
                {
                    m_transformer = transformer;
                    m_scale = scale;
                    m_center = center;
                }

                public ICombineDrawingTransformations CreateTransforms()
                {
                    var transformation = m_transformer?.CreateTransforms();

                    var transformImage = transformation?.Transform1;
                    var transformDrawing = transformation?.Transform2;



                    Matrix transform = new Matrix(
                                1.0,
                                0.0,
                                0.0,
                                1.0,
                                -m_center.X,
                                -m_center.Y
                                );

                    transform *= new Matrix(
                        m_scale,
                        0.0,
                        0.0,
                        m_scale,
                        0.0,
                        0.0
                        );

                    // Moving back by center keeps the center point fixed. For center (10,0) and
                    // scale 2, the point (10,0) goes to (0,0), then (0,0), then (10,0).
                    transform *= new Matrix(
                     1.0,
                     0.0,
                     0.0,
                     1.0,
                     m_center.X,
                     m_center.Y
                     );
                    if (transformDrawing == null)
                    {
                        transformDrawing = new MatrixTransform(transform);
                    }
                    else
                    {
                        // The inner Transform2 is applied first, then the scale about the center.
                        transformDrawing = new MatrixTransform(transformDrawing.Value*transform);
                    }

                    return new CombineDrawingTransformations(transformImage, transformDrawing);

                }
            }
        }

        /// <summary>
        /// xFactor and yFactor are fractions of the combined bounds' width and height, not absolute
        /// offsets.
        /// </summary>
        public static ICombineDrawingTransformerFactory WithTranslationTransform2(this ICombineDrawingTransformerFactory createTransformer, double xFactor, double yFactor)
        {
            return new CombineDrawingTransformerFactoryTranslationTransform2(createTransformer, new Point(xFactor, yFactor));
        }


        private class CombineDrawingTransformerFactoryTranslationTransform2 : ICombineDrawingTransformerFactory
        {
            private readonly ICombineDrawingTransformerFactory m_createTransformer;
            private readonly Point m_translation;

            public CombineDrawingTransformerFactoryTranslationTransform2(ICombineDrawingTransformerFactory createTransformer, Point translation)
            {
                m_createTransformer = createTransformer;
                m_translation = translation;
            }

            public ICombineDrawingTransformer CreateTransformer(Drawing drawing1, Drawing drawing2)
            {
                // The drawings are kept so their bounds can be measured when the transforms are
                // created.
                return new CombineDrawingTransformerTranslationTransform2(m_createTransformer?.CreateTransformer(drawing1, drawing2), m_translation, drawing1, drawing2);
            }

            private class CombineDrawingTransformerTranslationTransform2 : ICombineDrawingTransformer
            {
                private readonly ICombineDrawingTransformer m_transformer;
                private readonly Point m_translation;
                private readonly Drawing m_drawing1;
                private readonly Drawing m_drawing2;

                public CombineDrawingTransformerTranslationTransform2(ICombineDrawingTransformer transformer, Point translation, Drawing drawing1, Drawing drawing2)
                {
                    m_transformer = transformer;
                    m_translation = translation;
                    m_drawing1 = drawing1;
                    m_drawing2 = drawing2;
                }

                public ICombineDrawingTransformations CreateTransforms()
                {
                    var transformation = m_transformer?.CreateTransforms();

                    var transformImage = transformation?.Transform1;
                    var transformDrawing = transformation?.Transform2;

                    // These stay null until a non-null drawing contributes its corners.
                    double? top = null, bottom = null, left = null, rigth = null;

                    // Union of both drawings' TopLeft and BottomRight corners, each taken after
                    // that drawing's current transform.
                    SetBounds(m_drawing1, transformImage, ref top, ref bottom, ref left, ref rigth);
                    SetBounds(m_drawing2, transformDrawing, ref top, ref bottom, ref left, ref rigth);

                    double width = 0.0;
                    double height = 0.0;

                    // All four values are set together, so top alone decides. With both drawings
                    // null, width and height stay 0 and the shift is zero.
                    if (top.HasValue)
                    {
                        height = bottom.Value - top.Value;
                        width = rigth.Value - left.Value;
                    }

                    // Example: combined bounds 200 wide and 150 tall with factors (0.5, 0) give a
                    // shift of (100, 0).
                    Matrix transformation1 = new Matrix(
                        1.0,
                        0.0,
                        0.0,
                        1.0,
                        m_translation.X * width,
                        m_translation.Y * height
                        );


                    if (transformDrawing == null)
                    {
                        transformDrawing = new MatrixTransform(transformation1);
                    }
                    else
                    {
                        // The shift is appended after everything already in Transform2.
                        transformDrawing = new MatrixTransform(transformDrawing.Value*transformation1);
                    }

                    return new CombineDrawingTransformations(transformImage, transformDrawing);
                }

                /// <summary>
                /// Widens the running min top/left and max bottom/right. If TryTransform fails, the
                /// untransformed corner is used.
                /// </summary>
                private static void SetBounds(Drawing drawing, Transform transform, ref double? top, ref double? bottom, ref double? left, ref double? rigth)
                {
                    if (drawing != null)
                    {
                        Point pt0 = drawing.Bounds.TopLeft;
                        Point pt;

                        if (transform != null)
                            if (transform.TryTransform(pt0, out pt)) pt0 = pt;

                        if (!top.HasValue || top.Value > pt0.Y) top = pt0.Y;
                        if (!left.HasValue || left.Value > pt0.X) left = pt0.X;

                        pt0 = drawing.Bounds.BottomRight;
                        if (transform != null)
                            if (transform.TryTransform(pt0, out pt)) pt0 = pt;

                        if (!bottom.HasValue || bottom.Value < pt0.Y) bottom = pt0.Y;
                        if (!rigth.HasValue || rigth.Value < pt0.X) rigth = pt0.X;
                    }
                }
            }
        }
    }
}
