using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// Results of a device operation made of several steps. Device-side twin of
    /// ValtaNix.Core.ResultCollection.
    /// </summary>
    [Serializable]
    [ProtoContract(IgnoreListHandling = true)]
    public class ResultCollection : IEnumerable<Result>
    {
        [ProtoMember(1)]
        private List<Result> results = new List<Result>();

        public ResultCollection()
        {
        }

        public ResultCollection(Result result)
        {
            results.Add(result);
        }

        public void Add(Result item)
        {
            results.Add(item);
        }

        public void AddRange(IEnumerable<Result> collection)
        {
            results.AddRange(collection);
        }

        /// <summary>
        /// True when at least one result succeeded; an empty collection counts as a success, as
        /// in ValtaNix.Core.ResultCollection.
        /// </summary>
        public bool IsSuccessPresent()
        {
            return results.Count == 0 || results.Exists(r => r.IsSuccess);
        }

        /// <summary>
        /// True when at least one result failed.
        /// </summary>
        public bool IsFailurePresent()
        {
            return results.Exists(r => !r.IsSuccess);
        }

        /// <summary>
        /// True when no result failed; an empty collection counts as complete success.
        /// </summary>
        public bool IsCompleteSuccess()
        {
            return !IsFailurePresent();
        }

        public IEnumerator<Result> GetEnumerator()
        {
            return results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return results.GetEnumerator();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < results.Count; i++)
            {
                sb.AppendFormat("{0}: {1}", i, results[i]).AppendLine();
            }

            return sb.ToString();
        }
    }
}
