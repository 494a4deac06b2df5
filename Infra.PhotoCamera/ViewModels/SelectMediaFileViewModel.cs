/*
 * Drives the SelectMediaFile modal that MediaService opens when the camera returns several photos.
 * OnNavigatedTo takes the list passed under ListMediaFile, lays it out three to a RowOfMediaFiles
 * and marks every file selected, which sets numImg to the total. Each slot command toggles one
 * slot and moves numImg by one, and numImg feeds selectText and IsTakePhoto. Select returns the
 * chosen files in row order, or an empty list when none are chosen, which MediaService treats as a
 * request to capture again. Cancel returns null.
 */
using Infra.Common.ViewModels;
using Infra.PhotoCamera.Models;
using Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Navigation;
using Infra.Common.Form.Controls;
using System.Threading.Tasks;

namespace Infra.PhotoCamera.ViewModels
{
    /// <summary>
    /// One row of up to three images; each slot pairs a file with its selection flag, and an empty
    /// slot keeps a null file.
    /// </summary>
    public class RowOfMediaFiles : Prism.Mvvm.BindableBase
    {
        MediaFile _MediaFile1;
        MediaFile _MediaFile2;
        MediaFile _MediaFile3;
        bool _MediaFile1Selected;
        bool _MediaFile2Selected;
        bool _MediaFile3Selected;
        public MediaFile MediaFile1
        {
            get
            {
                return _MediaFile1;
            }
            set
            {
                _MediaFile1 = value;
                // ImageSource1 is computed from MediaFile1, so bindings to it are notified here
                // too; MediaFile2 and MediaFile3 do the same for their own slots.
                RaisePropertyChanged(nameof(MediaFile1));
                RaisePropertyChanged(nameof(ImageSource1));
            }
        }

        public MediaFile MediaFile2
        {
            get
            {
                return _MediaFile2;
            }
            set
            {
                _MediaFile2 = value;
                RaisePropertyChanged(nameof(MediaFile2));
                RaisePropertyChanged(nameof(ImageSource2));
            }
        }
        public MediaFile MediaFile3
        {
            get
            {
                return _MediaFile3;
            }
            set
            {
                _MediaFile3 = value;
                RaisePropertyChanged(nameof(MediaFile3));
                RaisePropertyChanged(nameof(ImageSource3));
            }
        }

        /// <summary>
        /// Path of the slot's file for image binding, or an empty string for an empty slot, such as
        /// the third slot in the last row of a five-photo list.
        /// </summary>
        public string ImageSource1
        {
            get
            {
                if (MediaFile1 != null)
                    return MediaFile1.Path;
                return string.Empty;
            }
        }
        public string ImageSource2
        {
            get
            {
                if (MediaFile2 != null)
                    return MediaFile2.Path;
                return string.Empty;
            }
        }
        public string ImageSource3
        {
            get
            {
                if (MediaFile3 != null)
                    return MediaFile3.Path;
                return string.Empty;
            }
        }
        /// <summary>
        /// The selection flags are plain toggles; SelectMediaFileViewModel keeps numImg in step
        /// with them.
        /// </summary>
        public bool MediaFile1Selected
        {
            get
            {
                return _MediaFile1Selected;
            }
            set
            {
                _MediaFile1Selected = value;
                RaisePropertyChanged(nameof(MediaFile1Selected));
            }
        }

        public bool MediaFile2Selected
        {
            get
            {
                return _MediaFile2Selected;
            }
            set
            {
                _MediaFile2Selected = value;
                RaisePropertyChanged(nameof(MediaFile2Selected));
            }
        }
        public bool MediaFile3Selected
        {
            get
            {
                return _MediaFile3Selected;
            }
            set
            {
                _MediaFile3Selected = value;
                RaisePropertyChanged(nameof(MediaFile3Selected));
            }
        }



    }
    public class SelectMediaFileViewModel : BaseViewModel
    {
        /// <summary>
        /// Rows shown in the modal; OnNavigatedTo appends to it and OnSelectImgCommandClick reads
        /// it in order.
        /// </summary>
        ObservableCollection<RowOfMediaFiles> _ImageList = new ObservableCollection<RowOfMediaFiles>();
        public ObservableCollection<RowOfMediaFiles> ImageList
        {
            get
            {
                return _ImageList;
            }
            set
            {
                _ImageList = value;
                RaisePropertyChanged(nameof(ImageList));
            }
        }

        /// <summary>
        /// Count of selected files across all rows. It starts at the length of the passed list
        /// because every file begins selected, and each toggle moves it by one.
        /// </summary>
        int numImg;
        public SelectMediaFileViewModel(INavigationService navigationService) : base(navigationService)
        {
            MediaFile1Command = new DelegateCommand<RowOfMediaFiles>(OnMediaFile1Click);
            MediaFile2Command = new DelegateCommand<RowOfMediaFiles>(OnMediaFile2Click);
            MediaFile3Command = new DelegateCommand<RowOfMediaFiles>(OnMediaFile3Click);
            SelectImgCommand = new AsyncDelegateCommand(OnSelectImgCommandClick);
            CancelCommand = new AsyncDelegateCommand(OnCancelCommandClick);
        }
        public DelegateCommand<RowOfMediaFiles> MediaFile1Command
        {
            get;
        }
        /// <summary>
        /// Toggles slot 1 of the tapped row and moves numImg with it. Tapping an empty slot changes
        /// nothing but still refreshes selectText and IsTakePhoto. The slot 2 and slot 3 handlers
        /// follow the same steps.
        /// </summary>
        private void OnMediaFile1Click(RowOfMediaFiles row)
        {
            if (row.MediaFile1 != null)
            {
                if (row.MediaFile1Selected)
                {
                    row.MediaFile1Selected = false;
                    numImg--;
                }
                else 
                {
                    row.MediaFile1Selected = true;
                    numImg++;
                }
            }
            RaisePropertyChanged(nameof(selectText));
            RaisePropertyChanged(nameof(IsTakePhoto));
        }

        public DelegateCommand<RowOfMediaFiles> MediaFile2Command
        {
            get;
        }
        private void OnMediaFile2Click(RowOfMediaFiles row)
        {
            if (row.MediaFile2 != null)
            {
                if (row.MediaFile2Selected)
                {
                    row.MediaFile2Selected = false;
                    numImg--;
                }
                else 
                {
                    row.MediaFile2Selected = true;
                    numImg++;
                }
            }
            RaisePropertyChanged(nameof(selectText));
            RaisePropertyChanged(nameof(IsTakePhoto));
        }
        public DelegateCommand<RowOfMediaFiles> MediaFile3Command
        {
            get;
        }
        private void OnMediaFile3Click(RowOfMediaFiles row)
        {
            if (row.MediaFile3 != null)
            {
                if (row.MediaFile3Selected)
                {
                    row.MediaFile3Selected = false;
                    numImg--;
                }
                else 
                {
                    row.MediaFile3Selected = true;
                    numImg++;
                }
            }
            RaisePropertyChanged(nameof(selectText));
            RaisePropertyChanged(nameof(IsTakePhoto));
        }

        public AsyncDelegateCommand CancelCommand { get; }

        /// <summary>
        /// Closing with null tells MediaService the user cancelled, so it pops the camera page and
        /// returns null.
        /// </summary>
        private Task OnCancelCommandClick()
        {
            return Task.Run(() =>
            {
                GoBackModal(null);
            });
        }
        public AsyncDelegateCommand SelectImgCommand { get; }
        Task OnSelectImgCommandClick()
        {
            return Task.Run(() =>
            {
                // With nothing selected, an empty list is returned rather than null.
                // MediaService's loop takes this as a retake: it publishes a new capture task and
                // waits on the camera page again.
                if (numImg == 0)
                {
                    GoBackModal(new List<MediaFile>());
                    return;
                }
                List<MediaFile> lstMediaFile = new List<MediaFile>();
                // Files are collected row by row, and from slot 1 to slot 3 within a row, so the
                // result keeps the capture order minus the deselected files. Example: five photos
                // with the second one deselected give files 0, 2, 3 and 4.
                foreach(RowOfMediaFiles _row in _ImageList)
                {
                    if(_row.MediaFile1Selected)
                    {
                        lstMediaFile.Add(_row.MediaFile1);
                    }
                    if(_row.MediaFile2Selected )
                    {
                        lstMediaFile.Add(_row.MediaFile2);
                    }
                    if(_row.MediaFile3Selected)
                    {
                        lstMediaFile.Add(_row.MediaFile3);
                    }
                }
                GoBackModal(lstMediaFile);
            });
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The list must be passed under the ListMediaFile key, as MediaService does; its Count
            // is read directly.
            List<MediaFile> _ListMediaFile = parameters.GetValue<List<MediaFile>>("ListMediaFile"); 
            int j = 0;
            // All files start selected, so the selected count equals the list length, and
            // selectText and IsTakePhoto are refreshed to match.
            numImg = _ListMediaFile.Count ;
            RaisePropertyChanged(nameof(selectText));
            RaisePropertyChanged(nameof(IsTakePhoto));
            // j moves forward by three per row, and each slot is checked against the count.
            // Example with 5 files: row one takes indexes 0, 1 and 2. Row two takes 3 and 4, then
            // j reaches 5, so slot 3 stays empty. j ends at 6, which ends the loop.
            while (j < numImg)
            {
                RowOfMediaFiles row = new RowOfMediaFiles();
                row.MediaFile1 = _ListMediaFile[j];
                row.MediaFile1Selected = true;
                j += 1;
                if (j< numImg)
                {
                    row.MediaFile2 = _ListMediaFile[j];
                    row.MediaFile2Selected = true;
                }
                j += 1;
                if (j < numImg)
                {
                    row.MediaFile3 = _ListMediaFile[j];
                    row.MediaFile3Selected = true;
                }
                j += 1;
                ImageList.Add(row);
            }
            RaisePropertyChanged(nameof(ImageList));
        }

        /// <summary>
        /// Label text: a fixed string when nothing is selected, otherwise a string built around
        /// numImg, so three selections put 3 in the text.
        /// </summary>
        public string selectText {
            get
            {
                if (numImg == 0)
                    return "Chụp lại ảnh";
                return "Chọn " + numImg.ToString() + " ảnh";
            }
        }
        /// <summary>
        /// True only when no file is selected, the same state in which OnSelectImgCommandClick
        /// returns an empty list and MediaService starts a new capture.
        /// </summary>
        public bool IsTakePhoto
        {
            get
            {
                if(numImg == 0)
                    return true;
                return false;
            }
        }
    }
}
