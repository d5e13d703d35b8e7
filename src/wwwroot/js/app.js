// Called by Chat, Tasks, People and Art after a render, so the newest bubble is in view.
window.scrollToBottom = function () {
    window.scrollTo(0, document.body.scrollHeight);
};
