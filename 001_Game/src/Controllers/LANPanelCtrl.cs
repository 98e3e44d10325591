/*
 * Lists rooms either on the local network or on a server, as chosen by display's isServer flag,
 * and handles joining or creating a room, after which control passes to the room controller. The
 * list arrives through game.network.onRoomListChanged, and each update rebuilds every item. A
 * locked room waits in _joiningRoom until the password dialog confirms. Any join failure reopens
 * that dialog with the translated error, so confirming retries the same room. A server room first
 * asks for a rule from a dropdown; a LAN room is created with rule 0.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using TouhouCardEngine;
using UI;

namespace Controllers
{
    /// <summary>
    /// 房间列表Controller（LANPanel）：局域网或服务器上的房间，刷新、创建与加入房间。
    /// </summary>
    internal class LANPanelCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        [SerializeField]
        private LANPanel _ui;
        /// <summary>
        /// Decides which join call is used, whether an address is shown, and which RoomMode the
        /// room controller gets.
        /// </summary>
        private bool _isServer;
        /// <summary>
        /// 等待输入密码后加入的房间
        /// </summary>
        private LobbyRoomData _joiningRoom;

        /// <summary>
        /// 显示房间列表；isServer为true时列出服务器上的房间，否则列出局域网中的房间。
        /// </summary>
        public void display(bool isServer = false)
        {
            gameObject.SetActive(true);
            _isServer = isServer;
            // Passes true for LAN browsing and false for server browsing.
            game.network.logic.SwitchMode(!isServer);
            _ui.display();
            _ui.setIPFieldVisible(!isServer);
            _ui.setRoomRuleDropdownListVisible(false);
            _ui.HidePasswordDialog();
            _ui.setRoomInfos(string.Empty, string.Empty, string.Empty);
            // Clears the items left from the last visit at once; the fresh list comes in later
            // through onRoomListChanged.
            updateRooms(new LobbyRoomDataList());
            game.network.logic.ReloadRoomList();
        }

        protected void Awake()
        {
            _ui.onRefreshRoomList += () => game.network.logic.ReloadRoomList();
            _ui.onCreateRoomClicked += onCreateRoomClicked;
            _ui.onCreateRoomDropdownListItemClicked += async rule =>
            {
                _ui.setRoomRuleDropdownListVisible(false);
                await createRoom(rule);
            };
            _ui.onConnectButtonClicked += onConnectButtonClicked;
            // Confirming the password always targets _joiningRoom, which is set by onJoinRoom, by
            // the last join attempt, or by the connect button.
            _ui.onConfirmPassword += async password => await joinRoom(_joiningRoom, password);
            _ui.onCancelPassword += () => _ui.HidePasswordDialog();
            _ui.onReturnButtonClicked += onReturnButtonClicked;
            game.network.onRoomListChanged += updateRooms;
        }

        private void updateRooms(LobbyRoomDataList list)
        {
            var rooms = list.Values.ToArray();
            _ui.clearRooms();
            // 远程联网列表为空时显示提示
            _ui.setLoadingImageVisible(_isServer && rooms.Length == 0);
            foreach (var room in rooms)
            {
                var item = _ui.addRoomItem();
                item.update(new RoomItemViewData
                {
                    roomName = room.RoomName,
                    canJoin = room.PlayerCount < room.MaxPlayerCount,
                    locked = room.IsLocked,
                    homebrew = room.Mode == Game.RoomDataPropName.GameRuleMode.HOMEBREW,
                });
                // Each item's handlers keep their own room from this loop. The address text is
                // shown only for LAN rooms.
                item.onItemClicked += _ => _ui.setRoomInfos(room.RoomName, _isServer ? string.Empty : $"{room.IP}:{room.Port}",
                    $"{room.PlayerCount}/{room.MaxPlayerCount}");
                item.onJoinButtonClicked += async _ => await onJoinRoom(room);
            }
        }

        private async Task onJoinRoom(LobbyRoomData room)
        {
            // A locked room asks for its password first, and the join happens when the dialog
            // confirms.
            if (room.IsLocked)
            {
                _joiningRoom = room;
                _ui.ShowPasswordDialog();
                return;
            }
            await joinRoom(room, string.Empty);
        }

        private Task joinRoom(LobbyRoomData room, string password)
        {
            // Remembers the room so that a retry from the password dialog after a failure goes to
            // the same room.
            _joiningRoom = room;
            if (_isServer)
                return joinRoom(() => game.network.joinRoom(room.RoomID, password), string.Empty);
            return joinRoom(() => game.network.joinRoom(room.IP, room.Port, password), $"{room.IP}:{room.Port}");
        }

        /// <summary>
        /// 加入房间，失败时在密码框中显示错误。
        /// </summary>
        private async Task joinRoom(Func<Task> join, string ipText)
        {
            try
            {
                await join();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                // The dialog is opened even when no password was asked for, so the error has a
                // place to show and the user can retry.
                _ui.ShowPasswordDialog();
                _ui.ShowErrorMessage(game.network.translateNetErrorMessage(e));
                return;
            }
            _ui.HidePasswordDialog();
            await enterRoom(ipText);
        }

        private async void onConnectButtonClicked(string address)
        {
            await joinRoom(() =>
            {
                // The typed text is passed to parseAddress together with the first port from
                // getPorts.
                game.network.parseAddress(address, game.network.getPorts()[0], out var ip, out var port);
                _joiningRoom = new LobbyRoomData(ip, port, null, 0);
                return game.network.joinRoom(ip, port);
            }, address);
        }

        private async void onCreateRoomClicked()
        {
            // 在线房间先选规则，局域网房间直接创建
            if (_isServer)
                _ui.switchRoomRuleDropdownListVisible();
            else
                await createRoom(0);
        }

        private async Task createRoom(int rule)
        {
            // The button stays disabled during the request and is enabled again in finally, on
            // both success and failure.
            _ui.setCreateRoomButtonInteractable(false);
            try
            {
                await game.network.createRoom(string.Empty, string.Empty, rule);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                // A create failure is shown in a confirm dialog rather than in the password dialog
                // used for joins.
                game.ui.dialog.ShowConfirm(game.lang._("错误"), game.network.translateNetErrorMessage(e));
                return;
            }
            finally
            {
                _ui.setCreateRoomButtonInteractable(true);
            }
            // LAN rooms show every local address, one per line; server rooms show none.
            await enterRoom(_isServer ? string.Empty : string.Join("\n", game.network.getAddresses()));
        }

        private async Task enterRoom(string ipText)
        {
            // The list panel hides before the main UI switches to the room panel and the room
            // controller takes over.
            gameObject.SetActive(false);
            game.ui.mainUI.display(game.ui.mainUI.RoomPanel);
            await scene.room.display(game.network.logic.CurrentRoom, ipText, _isServer ? RoomMode.Server : RoomMode.Lan);
        }

        private void onReturnButtonClicked()
        {
            gameObject.SetActive(false);
            game.ui.mainUI.display(game.ui.mainUI.MainMenu);
            scene.menu.display();
        }
    }
}
