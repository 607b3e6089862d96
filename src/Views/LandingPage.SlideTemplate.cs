/*
 * Supplies the landing page's banner slides: each slide is an image that fills its frame and is
 * bound to the item's Source, and a nested loader builds one such slide on request.
 */
using PanCardView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalmeTo.Helpers;
using CalmeTo.Models;
using System.Runtime.CompilerServices;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Connectivity;
using ImageCircle.Forms.Plugin.Abstractions;
using System.Threading.Tasks;

namespace CalmeTo.Views {
    public partial class LandingPage : ContentPage, INotifyPropertyChanged {
        private DataTemplate CreateSlideTemplate() {
            return new DataTemplate(() => {
                var slideImage = new Image { Aspect = Aspect.AspectFill };
                // The path is resolved against each slide's BindingContext, so items need a Source
                // property for the image to show.
                slideImage.SetBinding(Image.SourceProperty, "Source");
                return new ContentView { Content = slideImage };
            });
        }
        /// <summary>
        /// The banner's slide template that InitializeComponent names: one slide from CreateSlideTemplate.
        /// </summary>
        private sealed class SliderItemTemplate {
            internal LandingPage root;
            internal object[] parentValues;
            internal object LoadDataTemplate() {
                // Requires root to be set first; a new template is built on each call and only one
                // slide is taken from it.
                return root.CreateSlideTemplate().CreateContent();
            }
        }
    }
}
