/*
 * Queues many drops of master or shape objects and sends them to a Visio page in one DropManyU
 * call. AddMany appends entries to two parallel lists: one object per drop, and two coordinates
 * per drop. Drop turns these lists into the COM arrays Visio expects, then records the resulting
 * shape IDs. Drop does not empty the queue, so Clear must be called before an instance is reused,
 * or earlier entries are dropped again.
 */
namespace Microsoft.Office.Interop.Visio.VisioUtils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Office.Interop.Visio;

    /// <summary>
    /// Takes care of creating the arrays for sending many drop commands to Visio.
    /// </summary>
    public class MultiDropper
    {
        /// <summary>
        /// Visio page on which to drop the shapes.
        /// It's assumed that the shapes have already been assigned a Visio document.
        /// </summary>
        private Page _visPg;

        /// <summary>
        /// Used in the communication with Visio.
        /// </summary>
        private List<double> _xyCoords;
        
        /// <summary>
        /// Used in the communication with Visio.
        /// </summary>
        private List<object> _objectsToDrop;

        /// <summary>
        /// Visio IDs of the shapes that have been dropped.
        /// </summary>
        private List<int> _droppedShapeIds;

        /// <summary>
        /// Visio IDs of the shapes that have been dropped.
        /// </summary>
        public List<int> DroppedShapeIds
        {
            // Returns the live list, which the next Drop empties and refills, so a caller holding
            // it sees the new IDs.
            get { return _droppedShapeIds; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="visPage"></param>
        public MultiDropper(Page visPage)
        {
            _visPg = visPage;
            this.Clear();
        }

        public void Clear()
        {
            // New instances replace the lists, so a list previously returned by DroppedShapeIds
            // keeps its old contents.
            _xyCoords = new List<double>();
            _objectsToDrop = new List<object>();
            _droppedShapeIds = new List<int>();
        }

        /// <summary>
        /// Every copy goes to the same point; for count 3 at (2, 2), three objects and the
        /// coordinates 2,2,2,2,2,2 are queued.
        /// </summary>
        public void AddMany(int count, object shapeToDrop, double x, double y)
        {
            for (int i = 0; i < count; i++)
            {
                _objectsToDrop.Add(shapeToDrop);
                _xyCoords.Add(x);
                _xyCoords.Add(y);
            }
        }

        public void Drop()
        {
            _drop();
        }

        private void _drop()
        {
            int count = _objectsToDrop.Count;
            Array arrayOfShapesToDrop = Array.CreateInstance(typeof(object), _objectsToDrop.Count);
            // Coordinates are interleaved x then y, so drop i reads elements 2i and 2i+1.
            Array arrayOfCoordinates = Array.CreateInstance(typeof(double), 2 * count);
            Array arrayOfIdsOfDroppedShapes = Array.CreateInstance(typeof(long), count);

            for (int i = 0; i < count; i++)
            {
                arrayOfShapesToDrop.SetValue(_objectsToDrop[i], i);
                arrayOfCoordinates.SetValue(_xyCoords[2*i], 2*i);
                arrayOfCoordinates.SetValue(_xyCoords[2*i + 1], 2*i + 1);
            }
            _visPg.DropManyU(ref arrayOfShapesToDrop, ref arrayOfCoordinates, out arrayOfIdsOfDroppedShapes);
            _droppedShapeIds.Clear();
            for (int i = 0; i < count; i++)
            {
                // Index i of the returned array matches queued drop i; each ID is passed through
                // Convert.ToInt16 before it is stored as an int.
                _droppedShapeIds.Add(Convert.ToInt16(arrayOfIdsOfDroppedShapes.GetValue(i)));
            }
        }
    }
}
