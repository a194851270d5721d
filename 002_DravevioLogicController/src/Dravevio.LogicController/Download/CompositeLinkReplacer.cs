/*
 * Flattens composites into direct download links by pairing each real source out point with each
 * real target in point across composite boundaries, through any nesting. Build sends each
 * composite to CreateCompositeLinks, which calls CreateLinks. CreateLinks resolves the source side
 * with Find and the target side with RecursiveCollectInPoints. Results collect in _collector, so a
 * pair reached from several composites yields one link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Download {
	public class CompositeLinkReplacer {
		private readonly IObjectRepository _repository;
		/// <summary>
		/// Keyed by the pair of in and out point ids, so a duplicate pair is added once and the
		/// first link made for it is kept.
		/// </summary>
		private readonly Dictionary<Key, ILink> _collector = new Dictionary<Key, ILink>();

		public CompositeLinkReplacer(IObjectRepository repository) {
			_repository = repository;
		}

		public List<ILink> Build() {
			var composites = _repository.GetAll<IComposite>().ToList();
			if (composites.Any()) {
				foreach (var composite in composites) {
					CreateCompositeLinks(composite);
				}
			}
			return _collector.Values.ToList();
		}

		/// <summary>
		/// Makes no links when the source resolves to null, such as an unlinked inner input or a
		/// GUI input element.
		/// </summary>
		private void CreateLinks(IOutPoint searchLeftSide, IOutPoint searchRightSide) {
			var outPoint = Find(searchLeftSide);
			if (outPoint == null) return;
			foreach (var inPoint in RecursiveCollectInPoints(searchRightSide.LinkIds)) {
				var key = new Key(inPoint.Id, outPoint.Id);
				if (!_collector.ContainsKey(key)) {
					_collector.Add(key, Link.CreakeDownloadFake(outPoint, inPoint));
				}
			}
		}

		/// <summary>
		/// Lazily walks links: a link ending at a composite input is followed through that input's
		/// corresponding element's Out links at any depth, and links ending at a GUI output element
		/// are dropped.
		/// </summary>
		private IEnumerable<IInPoint> RecursiveCollectInPoints(List<Id> linkIds) {
			foreach (var id in linkIds) {
				ILink link = _repository.Lookup<ILink>(id);
				if (link.InPoint is CompositeInPoint) {
					foreach (var inPoint in RecursiveCollectInPoints((link.InPoint as CompositeInPoint).CorrespondingElement.Out.LinkIds)) {
						yield return inPoint;
					}
				} else {
					if (_repository.Lookup<IElement>(link.InPoint.ElementId) is GuiOutElement) continue;
					yield return link.InPoint;
				}
			}
		}

		private void CreateCompositeLinks(IComposite composite) {
			// For an input of the composite, the link feeding it gives the source, and the inner
			// element behind it fans out to the targets.
			foreach (var inPoint in composite.Ins.Where(point => point.IsLinked)) {
				CreateLinks(_repository.Lookup<ILink>(inPoint.LinkId).OutPoint, (inPoint as CompositeInPoint).CorrespondingElement.Out);
			}
			// For an output, the inner link feeding its corresponding element gives the source,
			// and the output's own links lead to the targets.
			foreach (var outPoint in composite.Outs.Where(point => point.IsLinked)) {
				if ((outPoint as CompositeOutPoint).CorrespondingElement.In.IsLinked) {
					CreateLinks(_repository.Lookup<ILink>((outPoint as CompositeOutPoint).CorrespondingElement.In.LinkId).OutPoint, outPoint);
				}
			}
		}

		/// <summary>
		/// Returns null when the chain ends at an unlinked composite output or at a GUI input
		/// element.
		/// </summary>
		private IOutPoint Find(IOutPoint outPoint) {
			var compositeOutPoint = outPoint as CompositeOutPoint;
			if (compositeOutPoint != null) {
				if (compositeOutPoint.CorrespondingElement.In.IsLinked) {
					return Find(_repository.Lookup<ILink>(compositeOutPoint.CorrespondingElement.In.LinkId).OutPoint);
				}
				return null;
			}
			if (_repository.Lookup<IElement>(outPoint.ElementId) is GuiInElement) return null;
			return outPoint;
		}

		private class Key : IEquatable<Key> {
			private readonly Id _inPoint;
			private readonly Id _outPoint;

			public Key(Id inPoint, Id outPoint) {
				_inPoint = inPoint;
				_outPoint = outPoint;
			}

			public bool Equals(Key other) {
				if (ReferenceEquals(null, other)) {
					return false;
				}
				if (ReferenceEquals(this, other)) {
					return true;
				}
				return Equals(_inPoint, other._inPoint) && Equals(_outPoint, other._outPoint);
			}

			public override bool Equals(object obj) {
				if (ReferenceEquals(null, obj)) {
					return false;
				}
				if (ReferenceEquals(this, obj)) {
					return true;
				}
				if (obj.GetType() != GetType()) {
					return false;
				}
				return Equals((Key)obj);
			}

			public override int GetHashCode() {
				unchecked {
					// Multiplying the in id hash by 397 before the XOR makes the hash depend on
					// order, so swapping the two ids usually changes it.
					return ((_inPoint != null ? _inPoint.GetHashCode() : 0) * 397) ^ (_outPoint != null ? _outPoint.GetHashCode() : 0);
				}
			}

			public static bool operator ==(Key left, Key right) {
				return Equals(left, right);
			}

			public static bool operator !=(Key left, Key right) {
				return !Equals(left, right);
			}
		}
	}
}
