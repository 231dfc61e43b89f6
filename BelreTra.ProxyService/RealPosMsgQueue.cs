/*
 * Holds POS monitoring records, filled by ProxyService.OnReceive, in one shared thread-safe
 * first-in-first-out queue. AddQueue empties the whole queue before adding once it holds more than
 * 100000 entries, and GetQueue returns null when nothing is queued.
 */
using System;
using System.Collections.Concurrent;

namespace BelreTra.ProxyService
{
    public class RealPosMsgQueue
    {

        /// <summary>
        /// 单例对象
        /// </summary>
        public static readonly RealPosMsgQueue Instance = new RealPosMsgQueue();

        /// <summary>
        /// 支持入队和出队操作
        /// </summary>
        private ConcurrentQueue<Real_Pos_Msg_Info> ListQueue = new ConcurrentQueue<Real_Pos_Msg_Info>();

        /// <summary>
        /// Drains by repeated TryDequeue; the empty loop body is intended, since each test removes
        /// one record.
        /// </summary>
        public void ClearQueue()
        {
            Real_Pos_Msg_Info msg;
            do
            {
            } while (ListQueue.TryDequeue(out msg));
        }

        /// <summary>
        /// 添加在队列末尾
        /// </summary>
        public void AddQueue(Real_Pos_Msg_Info msg)
        {
            try
            {
                //当队列做累计超过10万则清空队列
                if (ListQueue.Count > 100000)
                {
                    ClearQueue();
                }
                ListQueue.Enqueue(msg);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 移除在队列首部位置的值
        /// </summary>
        public Real_Pos_Msg_Info GetQueue()
        {
            try
            {
                Real_Pos_Msg_Info msg;
                // A null result means either that the queue was empty or that a null record was
                // dequeued.
                if (ListQueue.TryDequeue(out msg))
                {
                    return msg;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }



    }


}
