/*
 * Contract for applying a judgement request to the selected headers of a window.
 */
using QuariDor.Domain.Judgement.Request;
using QuariDor.Master.Context.Window;

namespace QuariDor.Orchestrators.ApplyJudgement {
	public interface IApplyJudgementOrchestrator {
		void ApplyJudgement(IWindowContext windowContext, IJudgementRequest judgementRequest);
		}
	}
