/*
 * Serialized news entry holding its title, page address, banner path and release date as strings,
 * plus a tag code and a flag, all read-only after serialization.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network.CommonNews
{
    /// <summary>
    /// A news item: its banner, title, page and tag.
    /// </summary>
    [Serializable]
    public class NewsData
    {
        [SerializeField] private string news_title;
        [SerializeField] private string news_url;
        [SerializeField] private string banner_path;
        /// <summary>
        /// release_date stays a string, so ordering or formatting it is left to callers.
        /// </summary>
        [SerializeField] private string release_date;
        [SerializeField] private int tag_type;
        [SerializeField] private bool is_batch_icon;

        public string NewsTitle => this.news_title;
        public string NewsUrl => this.news_url;
        public string BannerPath => this.banner_path;
        public string ReleaseDate => this.release_date;
        public int TagType => this.tag_type;
        public bool IsBatchIcon => this.is_batch_icon;
    }
}
