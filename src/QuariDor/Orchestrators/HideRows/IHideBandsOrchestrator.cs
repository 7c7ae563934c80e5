/*
 * Contract for hiding band rows, from a window or inside a chain that returns the hidden row
 * count.
 */
using QuariDor.Domain.Judgement;
using QuariDor.Master.Context.Frozen;
using QuariDor.Master.Context.Window;
using System.Collections.Generic;

namespace QuariDor.Orchestrators.HideRows {
	public interface IHideBandsOrchestrator {
		void HideBands(IWindowContext windowContext, HashSet<Band> bandsToHide);
		int HideBandsAsPartOfChain(IFrozenContext frozenContext, HashSet<Band> bandsToHide);
		}
	}
