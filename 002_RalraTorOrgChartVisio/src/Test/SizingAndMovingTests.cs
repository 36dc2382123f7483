/*
 * Compares ways of reading and moving every position shape on a Visio page, each timed with a
 * Stopwatch. Two readers build OwPositionShapeWithSize records of width, height, horizontal centre
 * and top, one from ShapeSheet cells and one from bounding boxes. Three movers shift every shape
 * 0.25 right and 0.25 down by single cell writes, by one Selection.Move, or through one
 * MultiSetter. All five start from _getAllPositionShapes.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.VisioUtils;
using RalraTor.OrgChart.Visio.View;
using RalraTor.OrgChart.Visio.Extensions;

namespace RalraTor.OrgChart.Visio.Test {
	public class SizingAndMovingTests {
		public void GetAllByCells(Page visPg) {
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			OwPositionShapes opshps = _getAllPositionShapes(visPg);
			List<OwPositionShapeWithSize> results = new List<OwPositionShapeWithSize>();
			foreach (OwPositionShape opshp in opshps) {
				Shape shp = opshp.Shape;
				// PinX and PinY are used as the centre and the top as they stand, so they match
				// the box only when the local pin sits at the top centre.
				OwPositionShapeWithSize r = new OwPositionShapeWithSize {
					OpShape = opshp,
					Width = shp.Cell_Width().ResultIU,
					Height = shp.Cell_Height().ResultIU,
					CenterX = shp.Cell_PinX().ResultIU,
					TopY = shp.Cell_PinY().ResultIU
				};
				results.Add(r);
			}
			sw.Stop();
		}

		public void GetAllByBoundingBox(Page visPg) {
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			OwPositionShapes opshps = _getAllPositionShapes(visPg);
			List<OwPositionShapeWithSize> results = new List<OwPositionShapeWithSize>();
			short flgs = 65;
			double left, bottom, right, top;
			foreach (OwPositionShape opshp in opshps) {
				Shape shp = opshp.Shape;
				shp.BoundingBox(flgs, out left, out bottom, out right, out top);
				// For example, left 1.0 and right 3.0 give Width 2.0 and CenterX 2.0.
				OwPositionShapeWithSize r = new OwPositionShapeWithSize {
					OpShape = opshp,
					Width = right - left,
					Height = top - bottom,
					CenterX = (left + right) * 0.5,
					TopY = top
				};
				results.Add(r);
			}
			sw.Stop();
		}

		public void MoveAllByCells(Page visPg) {
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			OwPositionShapes opshps = _getAllPositionShapes(visPg);
			foreach (OwPositionShape opshp in opshps) {
				Shape shp = opshp.Shape;
				// Each compound assignment reads the cell result and then writes it back, so every
				// shape costs two reads and two writes.
				shp.Cell_PinX().ResultIU += 0.25;
				shp.Cell_PinY().ResultIU -= 0.25;
			}
			sw.Stop();
		}

		public void MoveAllBySelection(Page visPg) {
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			OwPositionShapes opshps = _getAllPositionShapes(visPg);
			List<int> ids = new List<int>();
			foreach (OwPositionShape opshp in opshps) {
				ids.Add(opshp.Shape.ID);
			}
			Selection selAll = visPg.CreateEmptySelection();
			// All shapes go into one selection so that a single Move call shifts them together.
			selAll.SelectFromIDs(ids);
			selAll.Move(0.25, -0.25);
			sw.Stop();
		}

		public void MoveAllByMultiSetter(Page visPg) {
			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			OwPositionShapes opshps = _getAllPositionShapes(visPg);
			MultiSetter ms = new MultiSetter(visPg);
			foreach (OwPositionShape opshp in opshps) {
				Shape shp = opshp.Shape;
				// Only target values, the current pin plus 0.25 and minus 0.25, are handed over
				// here; SetFormulasAndResults runs once after the loop.
				ms.AddResult((short)shp.ID, Cells_SRC.PinX, shp.Cell_PinX().ResultIU + 0.25);
				ms.AddResult((short)shp.ID, Cells_SRC.PinY, shp.Cell_PinY().ResultIU - 0.25);
			}
			ms.SetFormulasAndResults();
			sw.Stop();
		}

		/// <summary>
		/// Return a list of all position shapes in the visio page
		/// </summary>
		/// <param name="pg"></param>
		/// <returns></returns>
		private OwPositionShapes _getAllPositionShapes(Page pg) {
			OwPositionShapes opshps = new OwPositionShapes();
			// Only the page's top-level Shapes are checked, and each one IsPositionShape accepts
			// is wrapped in page order.
			foreach (Shape shp in pg.Shapes) {
				if (OwPositionShape.IsPositionShape(shp)) {
					opshps.Add(new OwPositionShape(shp));
				}
			}
			return opshps;
		}
	}



	/// <summary>
	/// Holds one position shape with its measured size, its horizontal centre and its top.
	/// </summary>
	public class OwPositionShapeWithSize {
		public OwPositionShape OpShape;
		public double Width;
		public double Height;
		public double CenterX;
		public double TopY;
	}
}
