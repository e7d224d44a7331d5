/*
 * Holds an ordered list of Result objects behind ICollection<Result> and forwards the collection
 * members to a private List. On top of that it answers aggregate questions about IsSuccess across
 * the items. It also builds collections filtered by each item's Source, and optionally by the
 * Source of its InnerResult. Filters return new collections that share the same Result instances
 * and leave this one unchanged. ToString gives a one-word summary when every item succeeded and an
 * indexed listing otherwise.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace ValtaNix.Core
{
    [Serializable]
    public class ResultCollection : ICollection<Result>
    {
        /// <summary>
        /// Keeps insertion order. Duplicates and null entries are stored as List allows. The
        /// aggregate and filter methods read IsSuccess or Source on each entry, so they need
        /// non-null entries.
        /// </summary>
        private List<Result> results = new List<Result>();

        public ResultCollection()
        {
        }

        // Valuable convenience constructor
        public ResultCollection(Result result)
            : this()
        {
            this.results.Add(result);
        }

        #region ICollection<Result> Members

        public int Count
        {
            get
            {
                return this.results.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region ICollection<Result> Members

        public void Add(Result item)
        {
            this.results.Add(item);
        }

        public void AddRange(IEnumerable<Result> collection)
        {
            this.results.AddRange(collection);
        }

        public void Clear()
        {
            this.results.Clear();
        }

        public bool Contains(Result item)
        {
            return this.results.Contains(item);
        }

        public void CopyTo(Result[] array, int arrayIndex)
        {
            this.results.CopyTo(array, arrayIndex);
        }

        public bool Remove(Result item)
        {
            return this.results.Remove(item);
        }

        /// <summary>
        /// An empty collection counts as having a success, while IsFailurePresent returns false
        /// when empty. Otherwise this returns true at the first item that succeeded.
        /// </summary>
        public bool IsSuccessPresent()
        {
            if (this.results.Count == 0)
            {
                return true;
            }

            foreach (var r in this.results)
            {
                if (r.IsSuccess)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsFailurePresent()
        {
            foreach (var r in this.results)
            {
                if (!r.IsSuccess)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when empty, so an empty collection is at once a complete success and, through
        /// IsTotalFailure, a total failure.
        /// </summary>
        public bool IsCompleteSuccess()
        {
            foreach (var r in this.results)
            {
                if (!r.IsSuccess)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only when no item succeeded. For example, {fail, fail} gives true and {fail,
        /// success} gives false.
        /// </summary>
        public bool IsTotalFailure()
        {
            foreach (var r in this.results)
            {
                if (r.IsSuccess)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An empty collection gives "No result" even though IsCompleteSuccess is true for it.
        /// Items are joined with no separator, so two items give "0: first1: second".
        /// </summary>
        public override string ToString()
        {
            if (this.results.Count > 0)
            {
                if (this.IsCompleteSuccess())
                {
                    return "Success";
                }

                var sb = new StringBuilder();
                for (var i = 0; i < this.results.Count; i++)
                {
                    sb.AppendFormat("{0}: {1}", i, this.results[i].ToString());
                }

                return sb.ToString();
            }

            return "No result";
        }

        #endregion

        #region IEnumerable<Result> Members

        /// <summary>
        /// Returns the live list's enumerator, so adding or removing items during a foreach makes
        /// List throw InvalidOperationException.
        /// </summary>
        public IEnumerator<Result> GetEnumerator()
        {
            return this.results.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)this.results).GetEnumerator();
        }

        #endregion

        #region Filtering

        // Apply Filter
        public ResultCollection Filter(ResultSource source)
        {
            // Wraps the single source in a list so matching runs through the collection overload.
            var sourceFilter = new List<ResultSource>();
            sourceFilter.Add(source);
            return this.Filter(sourceFilter);
        }

        /// <summary>
        /// A null or empty filter keeps nothing, while FilterOut with null or empty keeps
        /// everything. The two methods split the items into complementary sets for any argument.
        /// </summary>
        public ResultCollection Filter(ICollection<ResultSource> source)
        {
            var collection = new ResultCollection();
            if (source == null || source.Count == 0)
            {
                return collection;
            }

            foreach (var r in this.results)
            {
                if (source.Contains(r.Source))
                {
                    collection.Add(r);
                }
            }

            return collection;
        }

        // Apply double filter
        public ResultCollection Filter(ResultSource sourceFilter, ResultSource innerSourceFilter)
        {
            var sf = new List<ResultSource>();
            sf.Add(sourceFilter);

            var isf = new List<ResultSource>();
            isf.Add(innerSourceFilter);

            return this.Filter(sf, isf);
        }

        /// <summary>
        /// Keeps an item only when its Source is in sourceFilter and it has an InnerResult whose
        /// Source is in innerSourceFilter. Items without an InnerResult are dropped. Either filter
        /// being null or empty gives an empty result.
        /// </summary>
        public ResultCollection Filter(ICollection<ResultSource> sourceFilter, ICollection<ResultSource> innerSourceFilter)
        {
            var collection = new ResultCollection();
            if (sourceFilter == null || sourceFilter.Count == 0 || innerSourceFilter == null || innerSourceFilter.Count == 0)
            {
                return collection;
            }

            foreach (var r in this.results)
            {
                if (sourceFilter.Contains(r.Source) && r.InnerResult != null && innerSourceFilter.Contains(r.InnerResult.Source))
                {
                    collection.Add(r);
                }
            }

            return collection;
        }

        public ResultCollection FilterOut(ResultSource filter)
        {
            var sourceFilter = new List<ResultSource>();
            sourceFilter.Add(filter);
            return this.FilterOut(sourceFilter);
        }

        /// <summary>
        /// Copies every item whose Source is not listed. A null filter copies all items, and so
        /// does an empty one.
        /// </summary>
        public ResultCollection FilterOut(ICollection<ResultSource> filter)
        {
            var copy = new ResultCollection();
            foreach (var r in this.results)
            {
                if (filter == null || !filter.Contains(r.Source))
                {
                    copy.Add(r);
                }
            }

            return copy;
        }

        public ResultCollection FilterOut(ResultSource sourceFilter, ResultSource innerSourceFilter)
        {
            var sf = new List<ResultSource>();
            sf.Add(sourceFilter);

            var isf = new List<ResultSource>();
            isf.Add(innerSourceFilter);

            return this.FilterOut(sf, isf);
        }

        /// <summary>
        /// Drops an item only when its Source is in sourceFilter and it has an InnerResult whose
        /// Source is in innerSourceFilter, which is the complement of the two-list Filter. For
        /// example, with {A} and {B}: A with inner B is dropped, A with no inner or inner C is
        /// kept, and C is kept.
        /// </summary>
        public ResultCollection FilterOut(ICollection<ResultSource> sourceFilter, ICollection<ResultSource> innerSourceFilter)
        {
            var copy = new ResultCollection();
            foreach (var r in this.results)
            {
                if (sourceFilter == null || !sourceFilter.Contains(r.Source) ||
                    (innerSourceFilter == null || (r.InnerResult == null || !innerSourceFilter.Contains(r.InnerResult.Source))))
                {
                    copy.Add(r);
                }
            }

            return copy;
        }

        #endregion
    }
}
