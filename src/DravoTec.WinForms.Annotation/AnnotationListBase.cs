/*
 * Keeps an ordered, typed list of annotation objects on top of CollectionBase. Each inserted
 * object gets the shared Annotations owner, and each removed one is told its state changed to
 * false. Every insert, removal and clear sets isDirty. Disposing the list disposes each item that
 * implements IDisposable. HitTest searches from the last item to the first, so items added later
 * win over earlier ones at the same point.
 */
using System;
using System.Collections;
using System.Drawing;

namespace DravoTec.WinForms.Annotation
{
     /// <summary>
     /// Base class for handling annotation objects.
     /// </summary>
     public abstract class AnnotationListBase : CollectionBase, IDisposable
     {
	     /// <summary>
	     /// Handed to each inserted object through SetOwner; changing it through the property does
	     /// not update objects already in the list.
	     /// </summary>
	     private Annotations annotations;
	     /// <summary>
	     /// Set by every insert, removal and clear, and never reset in this class, so whoever reads
	     /// it must clear it themselves.
	     /// </summary>
	     internal bool isDirty;

		protected AnnotationListBase(Annotations annotations)
        {
            this.annotations = annotations;
        }

	    internal virtual Annotations Annotations
	    {
		    get
		    {
			    return annotations;
		    }

		    set
		    {
			    annotations = value;
		    }
	    }

	    /// <summary>
        ///     Call Dispose on all objects in List
        /// </summary>
        void IDisposable.Dispose()
		{
            foreach (object obj in List)
            {
                IDisposable disposable = obj as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        /// <summary>
        /// Calls OnStateChanged(false) on the item before the base removal; the direct cast means
        /// every removed item must be an AnnotationObject.
        /// </summary>
        protected override void OnRemove(int index, Object value)
        {
            ((AnnotationObject)value).OnStateChanged(false);
            base.OnRemove(index, value);
		    this.isDirty = true;
	    }

        protected override void OnInsert(int index, Object value)
	    {
		    base.OnInsert(index, value);
		    AnnotationObject obj = value as AnnotationObject;
            if (obj != null)
			    obj.SetOwner(this.annotations);
           isDirty = true;
        }

	    protected override void OnClear()
		{
            base.OnClear();
            this.isDirty = true;
        }
		public void Add(AnnotationObject annObj)
		{
            List.Add(annObj);
		}
		public void Insert(int index, AnnotationObject annObj)
		{
            List.Insert(index, annObj);
		}

		public void Remove(AnnotationObject annObj)
		{
			List.Remove(annObj);
		}

		public bool Contains(AnnotationObject annObj)
		{
			return List.Contains(annObj);
		}

        public AnnotationObject this[int n]
		{
			get
			{
				return (AnnotationObject)List[n];
			}
        }
		public void CopyTo(AnnotationObject[] array, int index)
		{
			List.CopyTo(array, index);
		}
        public int IndexOf(AnnotationObject annObject)
        {
		    return List.IndexOf(annObject);
	    }
		/// <summary>
		/// Returns the first object, counting down from Count - 1, whose HitTest gives a value
		/// above zero. lpwHitState ends as that object's flag, or as index 0's flag if nothing
		/// hits, and stays unchanged on an empty list.
		/// </summary>
		public AnnotationObject HitTest(Point ptMouse, ref HitFlag lpwHitState)
		{
			AnnotationObject tmpObj=null;
			HitFlag tmpHitState=0;
			for (int nLoop = Count - 1; nLoop >= 0; nLoop--)
			{
				tmpObj = this[nLoop];
				lpwHitState=tmpHitState= tmpObj.HitTest(ptMouse);
				if (tmpHitState > 0)
					return tmpObj;
			}
			return null;
		}
     }
}
