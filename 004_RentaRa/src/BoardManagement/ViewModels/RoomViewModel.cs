/*
 * Turns a rooms response into view models ordered by SortOrder and tracks one selected room.
 * Setting SelectedRoom clears the previous room's IsSelected flag and sets the new one's, so at
 * most one room in Rooms shows as selected.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using TelreVo.DTO.BoardManagement;

namespace RentaRa.BoardManagement.ViewModels
{
    public class RoomViewModel : ViewModelBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Returning early stops a property-change notification when the value does not
                // change.
                if (_isSelected == value)
                    return;

                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }

    public class RoomsViewModel : ViewModelBase
    {
        public ObservableCollection<RoomViewModel> Rooms { get; set; }

        /// <summary>
        /// This starts as a placeholder that is not in Rooms, so the setter can clear its flag on
        /// the first selection without a null check.
        /// </summary>
        private RoomViewModel _selectedRoom = new RoomViewModel();

        public RoomsViewModel(GetRoomsResponse dto, int lastAccessedRoomId)
        {
            var rooms = dto.Rooms.OrderBy(x => x.SortOrder);

            Rooms = new ObservableCollection<RoomViewModel>();

            foreach (var room in rooms)
            {
                var targetRoom = new RoomViewModel
                {
                    Id = room.RoomId,
                    Name = room.RoomName,
                    SortOrder = room.SortOrder
                };

                Rooms.Add(targetRoom);
            }

            // With an id of 0, or an id that is not found, the first room is chosen. With no
            // rooms, the placeholder stays selected.
            var selectedRoom = lastAccessedRoomId == 0 ? Rooms.FirstOrDefault() : (Rooms.FirstOrDefault(x => x.Id == lastAccessedRoomId) ?? Rooms.FirstOrDefault());
            if (selectedRoom != null)
                SelectedRoom = selectedRoom;
        }

        public RoomViewModel SelectedRoom
        {
            get
            {
                return _selectedRoom;
            }
            set
            {
                if (_selectedRoom == value)
                    return;
                // value must not be null, because its flag is set next.
                _selectedRoom.IsSelected = false;
                value.IsSelected = true;
                _selectedRoom = value;
                RaisePropertyChanged("SelectedRoom");
            }
        }
    }
}
