// Stand-in for uniSWF's DisplayObjectContainer (pumpkin.display): a display object holding an ordered list of
// children, index 0 at the bottom. A container that stands for art (a clip made from a symbol) makes a named child the
// first time it is asked for; other containers (the Stage, a Sprite) give only the children added to them.
using System.Collections.Generic;
using pumpkin.text;
using pumpkin.swf;

namespace pumpkin.display
{
	/// <summary>
	/// A display object with children.
	/// </summary>
	public class DisplayObjectContainer : DisplayObject
	{
		/// <summary>
		/// Whether the children take mouse events themselves (else the container takes them).
		/// </summary>
		public bool mouseChildrenEnabled = true;

		protected List<DisplayObject> children = new List<DisplayObject>();
		/// <summary>
		/// True for a placeholder of art, whose named children are made as they are asked for.
		/// </summary>
		protected bool holdsArt;

		public int numChildren
		{
			get { return children.Count; }
		}

		/// <summary>
		/// Adds the object on top of the others, taking it from its former parent.
		/// </summary>
		public DisplayObject addChild(DisplayObject displayObject)
		{
			return addChildAt(displayObject, children.Count);
		}

		/// <summary>
		/// Adds the object at the index (clamped to the list), taking it from its former parent.
		/// </summary>
		public DisplayObject addChildAt(DisplayObject displayObject, int index)
		{
			if (displayObject.parent != null)
			{
				displayObject.parent.removeChild(displayObject);
			}
			if (index < 0)
			{
				index = 0;
			}
			if (index > children.Count)
			{
				index = children.Count;
			}
			children.Insert(index, displayObject);
			displayObject.SetParent(this);
			return displayObject;
		}

		/// <summary>
		/// Takes the object out of this container; a null or an object that is not a child is left alone.
		/// </summary>
		public DisplayObject removeChild(DisplayObject displayObject)
		{
			if (displayObject == null || !children.Remove(displayObject))
			{
				return null;
			}
			displayObject.SetParent(null);
			return displayObject;
		}

		/// <summary>
		/// The child at the index as T; null when the index is out of the list or the child is not a T.
		/// </summary>
		public T getChildAt<T>(int index) where T : DisplayObject
		{
			return getChildAt(index) as T;
		}

		public DisplayObject getChildAt(int index)
		{
			if (index < 0 || index >= children.Count)
			{
				return null;
			}
			return children[index];
		}

		/// <summary>
		/// The lowest child of that name; a placeholder of art makes (and adds) a movie clip of that name when it has
		/// none.
		/// </summary>
		public DisplayObject getChildByName(string name)
		{
			return getChildByName<DisplayObject>(name);
		}

		/// <summary>
		/// The lowest child of that name as T (null when it is not a T); a placeholder of art makes (and adds) a child
		/// of that name when it has none: a TextField when T is TextField, else a blank movie clip. An animation of the
		/// art (a clip named *Anim, such as a reward page's panels) plays from its first frame on its own, as a Flash
		/// timeline does.
		/// </summary>
		public T getChildByName<T>(string name) where T : DisplayObject
		{
			foreach (DisplayObject child in children)
			{
				if (child.name == name)
				{
					return child as T;
				}
			}
			if (!holdsArt)
			{
				return null;
			}
			DisplayObject made;
			if (typeof(T) == typeof(TextField))
			{
				made = new TextField();
			}
			else
			{
				made = new MovieClip(null);
				if (name != null && name.EndsWith("Anim"))
				{
					((MovieClip)made).play();
				}
			}
			made.name = name;
			addChild(made);
			return made as T;
		}

		/// <summary>
		/// Adds every movie clip in this container's subtree to the list, parents before their children.
		/// </summary>
		internal void CollectClips(List<MovieClipPlayer> clips)
		{
			foreach (DisplayObject child in children)
			{
				MovieClipPlayer clip = child as MovieClipPlayer;
				if (clip != null)
				{
					clips.Add(clip);
				}
				DisplayObjectContainer container = child as DisplayObjectContainer;
				if (container != null)
				{
					container.CollectClips(clips);
				}
			}
		}
	}
}
