/*
 * Declares a component with an empty render tree that only carries the shared namespace imports
 * and injected services for other Razor files.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DradeBex;
using DradeBex.Models;
using Blazored.Modal.Services;
namespace DradeBex
{
	public class _Imports : ComponentBase
	{
		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
		}

		[Inject]
		private Database Db { get; set; }

		[Inject]
		private NavigationManager Navigation { get; set; }

		[Inject]
		private IModalService Modal { get; set; }

		[Inject]
		private IJSRuntime JSRuntime { get; set; }
	}
}
