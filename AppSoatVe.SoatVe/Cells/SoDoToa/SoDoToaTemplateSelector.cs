/*
 * Picks a Xamarin.Forms row template for each item in a list of train coaches. DMToaXe items are
 * routed by the category that GetCoachCategory returns for their ToaXe to one of 22 prebuilt
 * view-cell templates, and anything else gets an empty cell. The constructor builds every template
 * once, and each call reuses those instances. Before a template is returned, its cell type's
 * ParentContextProperty is bound to the container's BindingContext, so each created cell can reach
 * the list's owning context as well as its own coach item. A failed category lookup or an
 * unmatched category also falls back to the empty cell.
 */
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using System;
using Xamarin.Forms;
// ReSharper disable InconsistentNaming

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
	public class SoDoToaTemplateSelector : DataTemplateSelector
	{
		/// <summary>
		/// One readonly template per cell type in this family. Because the same instance is
		/// returned for every item of a category, the list sees those items as sharing one template
		/// rather than getting a new template per row.
		/// </summary>
		private readonly DataTemplate soDoToaNgoiMemDataTemplate;
		private readonly DataTemplate soDoToaNgoiMem56DataTemplate;
		private readonly DataTemplate soDoToaNgoiMemA2TDataTemplate;
		private readonly DataTemplate soDoToaNgoiMemA2T108DataTemplate;
		private readonly DataTemplate soDoToaNgoiMemA2T80LDataTemplate;
		private readonly DataTemplate soDoToaNgoiMemA2T84LDataTemplate;
		private readonly DataTemplate soDoToaNgoiMemA2THLDataTemplate;
		private readonly DataTemplate soDoToaNgoiMemA2TTLDataTemplate;
		private readonly DataTemplate soDoToaNgoiMemA44LDataTemplate;
		private readonly DataTemplate soDoToaNgoiMemCDDataTemplate;

		/// <summary>
		/// The base type of this family, selected for CoachCategory.NgoiCung; the four below each
		/// have their own category case.
		/// </summary>
		private readonly DataTemplate soDoToaNgoiCungDataTemplate;

		private readonly DataTemplate sodotoa_ngoicungbr104DataTemplate;
		private readonly DataTemplate sodotoa_ngoicungbr124DataTemplate;
		private readonly DataTemplate sodotoa_ngoicungC70DataTemplate;
		private readonly DataTemplate sodotoa_ngoicungNCKCDataTemplate;

		/// <summary>
		/// Templates for the seven namkhoang cell types, each matched to exactly one NamKhoang
		/// category case.
		/// </summary>
		private readonly DataTemplate soDoToaKhoang4DataTemplate;
		private readonly DataTemplate soDoToaKhoang4An20DataTemplate;
		private readonly DataTemplate soDoToaKhoang4An22LDataTemplate;
		private readonly DataTemplate soDoToaKhoang4An22LGDataTemplate;
		private readonly DataTemplate soDoToaKhoang4An24LV2DataTemplate;
		private readonly DataTemplate soDoToaKhoang6DataTemplate;
		private readonly DataTemplate soDoToaKhoang6BDDataTemplate;
		
		/// <summary>
		/// Fallback template used for non-coach items, unmatched categories and any exception
		/// during selection.
		/// </summary>
		private readonly DataTemplate emptyDataTemplate;

		/// <summary>
		/// Each DataTemplate here only records a cell type. The list creates the actual cell
		/// instances later, when it builds a row from the template.
		/// </summary>
		public SoDoToaTemplateSelector()
		{
			soDoToaNgoiMemDataTemplate = new DataTemplate(typeof(sodotoa_ngoimem));
			soDoToaNgoiMem56DataTemplate = new DataTemplate(typeof(sodotoa_ngoimem56));
			soDoToaNgoiMemA2TDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA2T));
			soDoToaNgoiMemA2T108DataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA2T108));
			soDoToaNgoiMemA2T80LDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA2T80L));
			soDoToaNgoiMemA2T84LDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA2T84L));
			soDoToaNgoiMemA2THLDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA2THL));
			soDoToaNgoiMemA2TTLDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA2TTL));
			soDoToaNgoiMemA44LDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA44L));
			soDoToaNgoiMemCDDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemCD));

			soDoToaNgoiCungDataTemplate = new DataTemplate(typeof(sodotoa_ngoicung));
			sodotoa_ngoicungbr104DataTemplate = new DataTemplate(typeof(sodotoa_ngoicungbr104));
			sodotoa_ngoicungbr124DataTemplate = new DataTemplate(typeof(sodotoa_ngoicungbr124));
			sodotoa_ngoicungC70DataTemplate = new DataTemplate(typeof(sodotoa_ngoicungC70));
			sodotoa_ngoicungNCKCDataTemplate = new DataTemplate(typeof(sodotoa_ngoicungNCKC));

			soDoToaKhoang4DataTemplate = new DataTemplate(typeof(sodotoa_namkhoang4));
			soDoToaKhoang4An20DataTemplate = new DataTemplate(typeof(sodotoa_namkhoang4_An20));
			soDoToaKhoang4An22LDataTemplate = new DataTemplate(typeof(sodotoa_namkhoang4_An22L));
			soDoToaKhoang4An22LGDataTemplate = new DataTemplate(typeof(sodotoa_namkhoang4_An22LG));
			soDoToaKhoang4An24LV2DataTemplate = new DataTemplate(typeof(sodotoa_namkhoang4_An24LV2));
			soDoToaKhoang6DataTemplate = new DataTemplate(typeof(sodotoa_namkhoang6));
			soDoToaKhoang6BDDataTemplate = new DataTemplate(typeof(sodotoa_namkhoang6_BD));

			emptyDataTemplate = new DataTemplate(typeof(EmptyViewCell));
		}

		/// <summary>
		/// Runs once per row the list needs. The result is a shared template, with its
		/// ParentContextProperty binding refreshed from the current container.
		/// </summary>
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// Only DMToaXe items get a coach layout. A null item or any other type skips straight
			// to the final return of the empty template.
			if (item is DMToaXe toaXe)
			{	
				// The try covers the category lookup and the container.BindingContext reads in the
				// cases. If either throws, a row still appears, just as an empty cell.
				try
				{
					// The switch matches on the category of the inner ToaXe, not on DMToaXe
					// itself. Adding a layout means adding a CoachCategory value, a template
					// field, its constructor line and a case here.
					switch (toaXe.ToaXe.GetCoachCategory())
					{
						case ToaXeExtensions.CoachCategory.NgoiCung:
							// SetBinding on a DataTemplate applies the binding to each cell later
							// created from it. Source is the container's BindingContext, and Path
							// "." binds that source object itself rather than one of its
							// properties. Because the template is shared, each call replaces the
							// binding set by the previous call.
							soDoToaNgoiCungDataTemplate.SetBinding(sodotoa_ngoicung.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiCungDataTemplate;
						// In each case the bindable property comes from the same cell type the
						// template was built from. For example, BR124 pairs
						// sodotoa_ngoicungbr124.ParentContextProperty with the template of that
						// type. A mismatched pair would set a property the created cell does not
						// own.
						case ToaXeExtensions.CoachCategory.BR124:
							sodotoa_ngoicungbr124DataTemplate.SetBinding(sodotoa_ngoicungbr124.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return sodotoa_ngoicungbr124DataTemplate;
						case ToaXeExtensions.CoachCategory.BR104:
							sodotoa_ngoicungbr104DataTemplate.SetBinding(sodotoa_ngoicungbr104.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return sodotoa_ngoicungbr104DataTemplate;
						case ToaXeExtensions.CoachCategory.C70:
							sodotoa_ngoicungC70DataTemplate.SetBinding(sodotoa_ngoicungC70.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return sodotoa_ngoicungC70DataTemplate;
						case ToaXeExtensions.CoachCategory.NCKC:
							sodotoa_ngoicungNCKCDataTemplate.SetBinding(sodotoa_ngoicungNCKC.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return sodotoa_ngoicungNCKCDataTemplate;
						// The ten seat-style categories follow the same pattern, each mapped to
						// its own ngoimem cell type from the constructor.
						case ToaXeExtensions.CoachCategory.NgoiMem:
							soDoToaNgoiMemDataTemplate.SetBinding(sodotoa_ngoimem.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMemDataTemplate;
						case ToaXeExtensions.CoachCategory.NgoiMem56:
							soDoToaNgoiMem56DataTemplate.SetBinding(sodotoa_ngoimem56.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMem56DataTemplate;
						case ToaXeExtensions.CoachCategory.NgoiMemA2T:
							soDoToaNgoiMemA2TDataTemplate.SetBinding(sodotoa_ngoimemA2T.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMemA2TDataTemplate;
						case ToaXeExtensions.CoachCategory.NgoiMemA2T80L:
							soDoToaNgoiMemA2T80LDataTemplate.SetBinding(sodotoa_ngoimemA2T80L.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMemA2T80LDataTemplate;
						case ToaXeExtensions.CoachCategory.NgoiMemA2T84L:
							soDoToaNgoiMemA2T84LDataTemplate.SetBinding(sodotoa_ngoimemA2T84L.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMemA2T84LDataTemplate;
						case ToaXeExtensions.CoachCategory.NgoiMemA2T108:
							soDoToaNgoiMemA2T108DataTemplate.SetBinding(sodotoa_ngoimemA2T108.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMemA2T108DataTemplate;
						case ToaXeExtensions.CoachCategory.NgoiMemA2THL:
							soDoToaNgoiMemA2THLDataTemplate.SetBinding(sodotoa_ngoimemA2THL.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMemA2THLDataTemplate;
						case ToaXeExtensions.CoachCategory.NgoiMemA2TTL:
							soDoToaNgoiMemA2TTLDataTemplate.SetBinding(sodotoa_ngoimemA2TTL.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMemA2TTLDataTemplate;
						case ToaXeExtensions.CoachCategory.NgoiMemA44L:
							soDoToaNgoiMemA44LDataTemplate.SetBinding(sodotoa_ngoimemA44L.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMemA44LDataTemplate;
						case ToaXeExtensions.CoachCategory.NgoiMemCD:
							soDoToaNgoiMemCDDataTemplate.SetBinding(sodotoa_ngoimemCD.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaNgoiMemCDDataTemplate;
						// The seven NamKhoang categories follow the same pattern, including the
						// An- and BD-suffixed variants, each with its own dedicated template.
						case ToaXeExtensions.CoachCategory.NamKhoang4:
							soDoToaKhoang4DataTemplate.SetBinding(sodotoa_namkhoang4.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaKhoang4DataTemplate;
						case ToaXeExtensions.CoachCategory.NamKhoang4An20:
							soDoToaKhoang4An20DataTemplate.SetBinding(sodotoa_namkhoang4_An20.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaKhoang4An20DataTemplate;
						case ToaXeExtensions.CoachCategory.NamKhoang4An22L:
							soDoToaKhoang4An22LDataTemplate.SetBinding(sodotoa_namkhoang4_An22L.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaKhoang4An22LDataTemplate;
						case ToaXeExtensions.CoachCategory.NamKhoang4An22LG:
							soDoToaKhoang4An22LGDataTemplate.SetBinding(sodotoa_namkhoang4_An22LG.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaKhoang4An22LGDataTemplate;
						case ToaXeExtensions.CoachCategory.NamKhoang4An24LV2:
							soDoToaKhoang4An24LV2DataTemplate.SetBinding(sodotoa_namkhoang4_An24LV2.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaKhoang4An24LV2DataTemplate;
						case ToaXeExtensions.CoachCategory.NamKhoang6:
							soDoToaKhoang6DataTemplate.SetBinding(sodotoa_namkhoang6.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaKhoang6DataTemplate;
						case ToaXeExtensions.CoachCategory.NamKhoang6BD:
							soDoToaKhoang6BDDataTemplate.SetBinding(sodotoa_namkhoang6_BD.ParentContextProperty, new Binding { Source = container.BindingContext, Path = "." });
							return soDoToaKhoang6BDDataTemplate;
						// Any category without a case, including values added to CoachCategory
						// later, shows an empty cell instead of throwing.
						default:
							return emptyDataTemplate;
					}
				}
				catch (Exception)
				{
					// The exception is discarded, so a failed lookup looks the same on screen as
					// an unknown category.
					return emptyDataTemplate;
				}
			}

			// Reached only when the item is not a DMToaXe, for example a null item.
			return emptyDataTemplate;
		}
	}
}
