/*
 * Keeps a start bookmark plus a sorted list of further VBookmark entries, and locks on the list
 * object itself while changing it. Add accepts only valid bookmarks, and only once Start is set.
 * Every Add or Remove re-sorts the list through Rectify using VBookmarkComparer, and setting Start
 * to null also empties the list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace EltaTo.Media.Video.Bookmarks
{
    [DataContract(Name = "VBookmarkSet", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class VBookmarkSet
    {
        /// <summary>
        /// This list is both the bookmark store and the object every method here locks on.
        /// </summary>
        private List<VBookmark> _list = new List<VBookmark>();

        private          VBookmark _start;
        [DataMember]
        public           VBookmark  Start
                         {
                             get
                             {
                                 return _start;
                             }
                             // Setting Start to null also clears the list, so removing the start
                             // bookmark discards the others too.
                             set
                             {
                                 lock (_list)
                                 {
                                     _start = value;
                                 }
                                 if (_start == null)
                                 {
                                     lock (_list)
                                     {
                                         _list.Clear();
                                     }
                                 }
                             }
                         }
        [DataMember]
        public           List<VBookmark> List
                         {
                             get
                             {
                                 return _list;
                             }
                             private set
                             {
                                 _list = value;
                             }
                         }


        /// <summary>
        /// Silently ignores null or invalid bookmarks, and any bookmark offered before Start is
        /// set. IDs are not checked for duplicates, so the same bookmark can be added twice.
        /// </summary>
        public void Add(VBookmark bookmark)
        {
            if (bookmark == null)
            {
                return;
            }
            if (!bookmark.IsValid())
            {
                return;
            }
            if (this._start == null)
            {
                return;
            }            
            lock (_list)
            {
                this._list.Add(bookmark);
            }
            this.Rectify();
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries not yet visited. Every entry
        /// with the matching ID is removed, and an unknown ID changes nothing.
        /// </summary>
        public void Remove(Guid bookmarkId)
        {
            lock (_list)
            {
                for (int i = this._list.Count - 1; i >= 0; i--)
                {
                    if (this._list[i].ID.Equals(bookmarkId))
                    {
                        this._list.RemoveAt(i);
                    }
                }
            }
            this.Rectify();
        }



        /// <summary>
        /// List.Sort is not stable, so entries that compare equal, with the same Title and
        /// Position, may change their relative order.
        /// </summary>
        public void Rectify()
        {
            lock (_list)
            {
                this._list.Sort(new VBookmarkComparer());
            }
        }
        public void ClearList()
        {
            lock (_list)
            {
                this._list.Clear();
            }
        }
    }
}
