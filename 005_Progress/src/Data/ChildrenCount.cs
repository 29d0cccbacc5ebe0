/*
 * Looks up the row count of a child data source, either by its buffer name or by its buffer
 * handle. Both indexers return 0 when there are no children, when nothing matches, or when the
 * matched entry is null.
 */
using System;   
using Progress.Data;
using Progress.ClrBridge;

namespace Progress.Data
{
        public class ChildrenCount
        {
            private DataSource[] _curChildDataSrcs;
            private ProHandle[] _bufferHdls;
            internal ChildrenCount(DataSource[] curChildDataSrcs, ProHandle[] bufferHdls) 
            {
                _curChildDataSrcs = curChildDataSrcs;
                _bufferHdls = bufferHdls;
            }
            public int this[String bufName]
            {
                get
                {
                    int count = 0; 
                    // if no children return 0
                    if(_curChildDataSrcs == null)
                        return count;
                    foreach (DataSource ds in _curChildDataSrcs)
                    {
                        if (ds == null)
                            continue;
                        // The first non-null data source whose buffer name equals bufName wins.
                        // bufName must not be null, because Equals is called on it.
                        if(bufName.Equals(ds._bufferName))
                        {
                            count = ds.Count;
                            break;
                        }
                    }
                    return count;
                }
            }
            public int this[ProHandle bufHdl]
            {
                get
                {
                    int count = 0;
                    // if no children return 0
                    if (_curChildDataSrcs == null)
                        return count;

                    // The handle array is offset by one from the data sources, so index 0 is
                    // skipped. For example, a handle found at _bufferHdls[2] reads
                    // _curChildDataSrcs[1].
                    for(int i=1; i < _bufferHdls.Length; i++)
                    {
                        // Handles are matched by their int values.
                        if ((int)_bufferHdls[i] == (int)bufHdl)
                        {
                            if (_curChildDataSrcs[i-1] != null)
                                count = _curChildDataSrcs[i-1].Count;
                            break;
                        }
                    }
                    return count;
                }
            }
        }
    }
