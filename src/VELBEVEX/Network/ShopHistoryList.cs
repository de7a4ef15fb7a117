/*
 * Defines the call that lists the user's purchase history grouped by month. It sends no request
 * body. The data nests YearMonthData entries, each with a month string and its HistoryData list.
 * Each purchase keeps its date, an acquired type and separate free and paid star counts.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// shop/history_list: the user's purchases by month.
    /// </summary>
    public class ShopHistoryList : Command<ShopHistoryList.ResponseBody, ShopHistoryList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private YearMonthData[] year_month_list;

                public YearMonthData[] YearMonthList => this.year_month_list;

                /// <summary>
                /// The purchases of a month.
                /// </summary>
                [Serializable]
                public class YearMonthData
                {
                    /// <summary>
                    /// year_month and acquired_date are kept as unparsed strings, so any sorting or
                    /// grouping by date is left to their readers.
                    /// </summary>
                    [SerializeField] private string year_month;
                    [SerializeField] private HistoryData[] history_list;

                    public string YearMonth => this.year_month;
                    public HistoryData[] HistoryList => this.history_list;

                    /// <summary>
                    /// A purchase.
                    /// </summary>
                    [Serializable]
                    public class HistoryData
                    {
                        [SerializeField] private string acquired_date;
                        /// <summary>
                        /// acquired_type is a raw int with no mapping here.
                        /// </summary>
                        [SerializeField] private int acquired_type;
                        /// <summary>
                        /// Free and paid stars are separate counts and nothing here sums them; a
                        /// reader wanting a total adds them, so 30 free and 70 paid give 100.
                        /// </summary>
                        [SerializeField] private int free_star_count;
                        [SerializeField] private int paid_star_count;

                        public string AcquiredDate => this.acquired_date;
                        public int AcquiredType => this.acquired_type;
                        public int FreeStarCount => this.free_star_count;
                        public int PaidStarCount => this.paid_star_count;
                    }
                }
            }
        }
    }
}
