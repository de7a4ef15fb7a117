namespace SoftMasking {
	using System;
	using UnityEngine;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// A class responsible for providing a new material to be set to Unity UI's graphics.
	/// This interface isn't supposed to be used by SoftMask's clients; if you're looking how to replace material on-the-fly,
	/// see the SoftMask documentation for instructions.
	/// </summary>
	public interface IMaterialReplacer {
		/// <summary>
		/// Gets the order of material replacement process. The larger the order, the later <c>Replace</c> will
		/// be called.
		/// </summary>
		int order { get; }
		/// <summary>
		/// Returns material to be set to this <see cref="SoftMask"/>'s graphic. Can return null, in such a case
		/// the next replacer in order will be called. If no replacers have returned value, the graphic will set
		/// its default material.
		/// </summary>
		/// <see cref="SoftMask.setMaterialDirty"/>
		Material Replace(Material material);
	}

	/// <summary>
	/// Merges several replacers into one. yetAnother is sorted along with the rest, so it is not
	/// forced to run last.
	/// </summary>
	public class MaterialReplacerChain : IMaterialReplacer {
		readonly List<IMaterialReplacer> _replacers;

		public MaterialReplacerChain(IEnumerable<IMaterialReplacer> replacers, IMaterialReplacer yetAnother) {
			_replacers = replacers.ToList();
			_replacers.Add(yetAnother);
			Initialize();
		}

		public int order { get; private set; }

		/// <summary>
		/// The first non-null result in ascending order wins. The result is null only if every
		/// replacer returns null.
		/// </summary>
		public Material Replace(Material material) {
			for (var i = 0; i < _replacers.Count; ++i) {
				var result = _replacers[i].Replace(material);
				if (result != null)
					return result;
			}
			return null;
		}

		private void Initialize() {
			// List.Sort is not stable, so replacers with equal order may run in any order relative
			// to each other.
			_replacers.Sort((a, b) => a.order.CompareTo(b.order));
			// Never empty, since yetAnother is always added. The chain takes the smallest order.
			order = _replacers[0].order;
		}
	}
}
